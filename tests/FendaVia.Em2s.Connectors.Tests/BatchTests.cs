/*
 * Checks how one acquisition splits its context sources into batches that share a start and an
 * end. A helper builds five series on one connector, three with a stored value and two empty, so
 * the connector sees two windows. Each test runs one acquisition to 12:00 and inspects the
 * batches, either through the action passed to AcquireDataInBatch or through
 * CreateSmartAcquisitionBatchItems called while OnAcquire runs.
 */
using FendaVia.Em2s.TimeSeries;
using static FendaVia.Em2s.Tests.TestHost;

namespace FendaVia.Em2s.Tests;

/// <summary>
/// Job 8: batches of context sources that share a window.
/// </summary>
public class BatchTests
{
    /// <summary>
    /// A four-hour relative strategy gives the empty series a start four hours before the end of
    /// the acquisition.
    /// </summary>
    private readonly TestHost host = new(options => options.RelativeAcquisitionTimeSpan = TimeSpan.FromHours(4));

    // Three series start after their last value at 09:00, two at the strategy's start, 08:00.
    private (TestDataConnector Connector, ScalarTimeSeries[] Series) NewConnectorWithTwoWindows()
    {
        var connector = this.host.NewConnector();
        var series = Enumerable.Range(0, 5).Select(i => this.host.NewSeries(connector, "S" + i)).ToArray();
        foreach (var received in series.Take(3))
        {
            // Wait blocks until the sample is stored, so the acquisition that follows already sees
            // it when it picks each series' start.
            received.SaveDataSamplesAsync([DataSample.Create(Utc(1, 9), 0.0)]).Wait();
        }

        return (connector, series);
    }

    [Fact]
    public void AcquireDataInBatchRunsTheActionForEachBatchAndJoinsTheResults()
    {
        var (connector, series) = this.NewConnectorWithTwoWindows();
        var calls = new List<(DateTime Start, DateTime End, int Count)>();
        // The returned batches replace the connector's own sample lookup; each call records its
        // window and size and answers one 10:00 sample per item.
        connector.Returning = context => context.AcquireDataInBatch(
            (_, start, end, batch) =>
            {
                calls.Add((start, end, batch.Count()));
                return batch.Select(item => DataConnectorAcquiredDataSamples.Create((TimeSeriesBase<double>)item.TimeSeries, [Sample(Local(1, 10), 1)])).ToList();
            },
            maximumBatchSize: 2);

        var results = this.host.AcquireUntil(connector, Utc(1, 12), series);

        // With at most two per batch, the group of three starting at 09:00:01 splits into two and
        // one, and the group of two starting at 08:00 fits in one batch.
        Assert.Equal([(Utc(1, 9, 0, 1), Utc(1, 12), 2), (Utc(1, 9, 0, 1), Utc(1, 12), 1), (Utc(1, 8), Utc(1, 12), 2)], calls);
        // The joined results keep the order in which the series were given.
        Assert.Equal(series, results.AcquiredTimeSeries.Select(acquired => acquired.Instance));
    }

    [Fact]
    public void GroupAboveTheMaximumIsSplitInOrderAndKeptWholeWhenTheMaximumIsZero()
    {
        var (connector, series) = this.NewConnectorWithTwoWindows();
        List<AcquisitionBatchItem>? split = null, whole = null;
        connector.Acquiring = context =>
        {
            split = context.CreateSmartAcquisitionBatchItems(2).ToList();
            whole = context.CreateSmartAcquisitionBatchItems(0).ToList();
        };

        this.host.AcquireUntil(connector, Utc(1, 12), series);

        Assert.Equal([[series[0], series[1]], [series[2]], [series[3], series[4]]], split!.Select(batch => batch.ContextTimeSeries.Select(item => item.TimeSeries)));
        Assert.Equal([3, 2], whole!.Select(batch => batch.ContextTimeSeries.Count));
        // A maximum of zero leaves each group whole, so the two batches start at the two window
        // starts.
        Assert.Equal([Utc(1, 9, 0, 1), Utc(1, 8)], whole!.Select(batch => batch.StartDate));
    }
}
