/*
 * Drives Acquire from start to finish. It checks that samples returned by OnAcquire are shifted to
 * UTC by the connector's time zone and by the time offsets, then filtered to the window. The
 * values are converted, scaled and offset, and the samples are stored in their series and summed
 * up in the results. Stored reads back every sample a series holds, so each assertion sees exactly
 * what reached storage. Further tests cover the daylight-saving gap, deleting earlier samples,
 * sources that are foreign or disabled, and a connector rebuilt by DataContractSerializer.
 */
using System.Runtime.Serialization;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;
using static FendaVia.Em2s.Tests.TestHost;

namespace FendaVia.Em2s.Tests;

/// <summary>
/// Job 1: Acquire converts, filters and stores what OnAcquire returns.
/// </summary>
public class AcquisitionTests
{
    private readonly TestHost host = new();

    /// <summary>
    /// The interval from DateTime.MinValue to DateTime.MaxValue covers any stored time. Result
    /// blocks until the query ends, and the time-value pairs come back in the store's order.
    /// </summary>
    private static List<(DateTime Time, double Value)> Stored(ScalarTimeSeries series)
        => series.GetDataSamplesAsync(new IntervalTimeSeriesQuery(DateTime.MinValue, DateTime.MaxValue)).Result.Select(s => (s.Time, s.Value)).ToList();

    [Fact]
    public void AcquireStoresTheSamplesOfEachSeriesInUtcAndListsThem()
    {
        // Paris is one hour ahead here, so local 10:00, 11:00 and 10:30 are stored at 09:00, 10:00
        // and 09:30 UTC.
        var connector = this.host.NewConnector("Europe/Paris");
        var power = this.host.NewSeries(connector, "Power", Sample(Local(1, 10), 1), Sample(Local(1, 11), 2));
        var flow = this.host.NewSeries(connector, "Flow", Sample(Local(1, 10, 30), 3));
        var progress = new ListProgress();
        var options = new DataConnectorAcquisitionOptions(Utc(1, 0), Utc(1, 12), CancellationToken.None, progress);
        options.TimeSeriesSources.Add(power);
        options.TimeSeriesSources.Add(flow);

        var results = connector.Acquire(this.host.Context, options);

        Assert.Equal([(Utc(1, 9), 1.0), (Utc(1, 10), 2.0)], Stored(power));
        Assert.Equal([(Utc(1, 9, 30), 3.0)], Stored(flow));
        // The total counts the samples of every series: 2 for power plus 1 for flow gives 3.
        Assert.Equal(3, results.DataSampleCount);
        // Acquired series are listed in the order their sources were added, each with its own
        // count and its first and last UTC times.
        Assert.Collection(results.AcquiredTimeSeries,
            acquired => Assert.Equal((power, 2, Utc(1, 9), Utc(1, 10)), (acquired.Instance, acquired.DataSampleCount, acquired.FirstDataSampleTime, acquired.LastDataSampleTime)),
            acquired => Assert.Equal((flow, 1, Utc(1, 9, 30), Utc(1, 9, 30)), (acquired.Instance, acquired.DataSampleCount, acquired.FirstDataSampleTime, acquired.LastDataSampleTime)));
        Assert.Empty(results.FaultedTimeSeries);
        // Two progress messages are expected, each starting with the connector's quoted name.
        Assert.Equal(2, progress.Messages.Count);
        Assert.All(progress.Messages, message => Assert.StartsWith("'Test connector'", message));
    }

    [Fact]
    public void SampleInTheDaylightSavingGapIsSkippedWithAWarning()
    {
        var connector = this.host.NewConnector("Europe/Paris");
        // Local 01:00 is one hour ahead of UTC and 04:00 two hours ahead, so they become 00:00 and
        // 02:00 UTC. Local 02:30 falls in the gap, has no UTC time, and is dropped.
        var series = this.host.NewSeries(connector, "Power", Sample(Local(31, 1), 1), Sample(Local(31, 2, 30), 2), Sample(Local(31, 4), 3));

        var results = this.host.AcquireUntil(connector, Utc(31, 6), series);

        Assert.Equal([(Utc(31, 0), 1.0), (Utc(31, 2), 3.0)], Stored(series));
        Assert.Equal(2, results.DataSampleCount);
        // The skipped sample lowers the connector's status to Warning.
        Assert.Equal(ConnectorStatus.Warning, connector.Status);
    }

    [Fact]
    public void TimeOffsetOfTheSourceWinsOverTheConnectorsAndShiftsWindowAndSamples()
    {
        var connector = this.host.NewConnector();
        // The connector offset is one hour, but the flow source sets its own two hours, and that
        // value is used for the flow series.
        connector.TimeOffset = TimeSpan.FromHours(1);
        var power = this.host.NewSeries(connector, "Power", Sample(Local(1, 10), 1));
        var flow = this.host.NewSeries(connector, "Flow", Sample(Local(1, 9), 2));
        ((TestSource)flow.Source).TimeOffset = TimeSpan.FromHours(2);
        var options = new DataConnectorAcquisitionOptions(Utc(1, 8), Utc(1, 12));
        options.TimeSeriesSources.Add(power);
        options.TimeSeriesSources.Add(flow);

        connector.Acquire(this.host.Context, options);

        // Each sample moves forward by its offset: power 10:00 + 1 h and flow 09:00 + 2 h both
        // land on 11:00 UTC.
        Assert.Equal([(Utc(1, 11), 1.0)], Stored(power));
        Assert.Equal([(Utc(1, 11), 2.0)], Stored(flow));
        // The windows handed to the connector move back by the same offset: 08:00–12:00 becomes
        // 07:00–11:00 for power and 06:00–10:00 for flow.
        Assert.Equal([(Utc(1, 7), Utc(1, 11)), (Utc(1, 6), Utc(1, 10))], connector.Windows.Select(w => (w.StartTime, w.EndTime)));
    }

    [Fact]
    public void SamplesOutsideTheWindowAreDroppedUnlessTheConnectorAllowsThem()
    {
        // Two samples sit on the window ends and two lie one second outside them, to check the
        // bounds.
        var samples = new[] { Sample(Local(1, 7, 59, 59), 1), Sample(Local(1, 8), 2), Sample(Local(1, 12), 3), Sample(Local(1, 12, 0, 1), 4) };
        var strict = this.host.NewConnector();
        var strictSeries = this.host.NewSeries(strict, "Strict", samples);
        var lenient = this.host.NewConnector();
        lenient.AllowsOutside = true;
        var lenientSeries = this.host.NewSeries(lenient, "Lenient", samples);

        foreach (var (connector, series) in new[] { (strict, strictSeries), (lenient, lenientSeries) })
        {
            var options = new DataConnectorAcquisitionOptions(Utc(1, 8), Utc(1, 12));
            options.TimeSeriesSources.Add(series);
            connector.Acquire(this.host.Context, options);
        }

        // Both ends are inclusive: 08:00 and 12:00 are kept, while 07:59:59 and 12:00:01 are
        // dropped.
        Assert.Equal([2.0, 3.0], Stored(strictSeries).Select(s => s.Value));
        // With AllowsOutside, all four samples are stored.
        Assert.Equal([1.0, 2.0, 3.0, 4.0], Stored(lenientSeries).Select(s => s.Value));
    }

    [Fact]
    public void ValuesGoThroughUnitConversionThenScaleThenOffset()
    {
        var connector = this.host.NewConnector();
        var converted = this.host.NewSeries(connector, "Converted", Sample(Local(1, 10), 2));
        // Giving the series a quantity in W is what enables conversion from the source's kW unit.
        converted.Quantity = new Quantity { Name = "Power", Unit = new Unit("W", "Power", 1) };
        var scaledOnly = this.host.NewSeries(connector, "Scaled", Sample(Local(1, 10), 2));
        foreach (var source in new[] { (TestSource)converted.Source, (TestSource)scaledOnly.Source })
        {
            source.DataUnit = new Unit("kW", "Power", 1000);
            source.DataScale = 0.5;
            source.DataOffset = 10;
        }

        this.host.AcquireUntil(connector, Utc(1, 12), converted, scaledOnly);

        // 2 kW becomes 2000 W, then × 0.5 gives 1000, then + 10 gives 1010.
        Assert.Equal(1010, Stored(converted).Single().Value);
        // With no quantity on the series the unit is not converted: 2 × 0.5 + 10 = 11.
        Assert.Equal(11, Stored(scaledOnly).Single().Value);
    }

    [Fact]
    public void MissingSampleIsStoredAsMissing()
    {
        var connector = this.host.NewConnector();
        var series = this.host.NewSeries(connector, "Power", DataConnectorAcquiredDataSample<double>.CreateMissing(Local(1, 10)));
        ((TestSource)series.Source).DataOffset = 10;

        this.host.AcquireUntil(connector, Utc(1, 12), series);

        var stored = series.GetDataSampleAsync(new InstantTimeSeriesQuery(Utc(1, 10))).Result!;
        Assert.True(stored.IsMissing);
        Assert.Equal(Utc(1, 10), stored.Time);
        // The offset of 10 is not applied to a missing sample, whose value stays 0.
        Assert.Equal(0, stored.Value);
    }

    [Fact]
    public void DeletePreviousDataSamplesClearsOnlyTheWindowOfSeriesThatReturnedSamples()
    {
        var connector = this.host.NewConnector();
        var returned = this.host.NewSeries(connector, "Returned", Sample(Local(1, 10), 5));
        var silent = this.host.NewSeries(connector, "Silent");
        foreach (var series in new[] { returned, silent })
        {
            // Both series start with samples at 07:00, 08:00 and 11:00 UTC; only 08:00 and 11:00
            // fall in the 08:00–12:00 window.
            series.SaveDataSamplesAsync([DataSample.Create(Utc(1, 7), 1.0), DataSample.Create(Utc(1, 8), 2.0), DataSample.Create(Utc(1, 11), 3.0)]).Wait();
        }

        var options = new DataConnectorAcquisitionOptions(Utc(1, 8), Utc(1, 12)) { DeletePreviousDataSamples = true };
        options.TimeSeriesSources.Add(returned);
        options.TimeSeriesSources.Add(silent);
        connector.Acquire(this.host.Context, options);

        // The returned series loses the samples inside the window, with the start included, and
        // gains the new one at 10:00; the 07:00 sample outside the window stays.
        Assert.Equal([(Utc(1, 7), 1.0), (Utc(1, 10), 5.0)], Stored(returned));
        // A series that returned nothing keeps all its earlier samples, even inside the window.
        Assert.Equal([1.0, 2.0, 3.0], Stored(silent).Select(s => s.Value));
    }

    [Fact]
    public void SourceBoundToAnotherConnectorIsRefused()
    {
        var connector = this.host.NewConnector();
        var foreign = this.host.NewSeries(this.host.NewConnector(), "Foreign", Sample(Local(1, 10), 1));

        // The series belongs to another connector, so Acquire throws before anything is stored.
        Assert.Throws<ArgumentException>(() => this.host.AcquireUntil(connector, Utc(1, 12), foreign));
        Assert.Empty(Stored(foreign));
    }

    [Fact]
    public void NoSourceOrNoActivatedSourceGivesAnEmptyResultAndLeavesTheStatus()
    {
        var connector = this.host.NewConnector();
        var disabled = this.host.NewSeries(connector, "Disabled", Sample(Local(1, 10), 1));
        disabled.IsDisabled = true;

        // The first run has no source and the second has only a disabled one; neither may produce
        // any result.
        foreach (var results in new[] { this.host.AcquireUntil(connector, Utc(1, 12)), this.host.AcquireUntil(connector, Utc(1, 12), disabled) })
        {
            Assert.Empty(results.AcquiredTimeSeries);
            Assert.Empty(results.FaultedTimeSeries);
        }

        Assert.Empty(connector.Windows);
        Assert.Empty(Stored(disabled));
        // Nothing was acquired, so no window was asked for and the status stays Unknown.
        Assert.Equal(ConnectorStatus.Unknown, connector.Status);
    }

    [Fact]
    public void ConnectorRestoredFromItsDataContractAcquires()
    {
        // DataContractSerializer builds the object without running its constructor. The read
        // instance must therefore still acquire without constructor setup, once its service
        // provider is set again.
        var serializer = new DataContractSerializer(typeof(RestoredConnector));
        using var stream = new MemoryStream();
        serializer.WriteObject(stream, new RestoredConnector { Name = "Restored" });
        stream.Position = 0;
        var connector = (RestoredConnector)serializer.ReadObject(stream)!;
        connector.ServiceProvider = this.host.Services;
        var series = this.host.NewSeries(connector, "Power");

        this.host.AcquireUntil(connector, Utc(1, 12), series);

        Assert.Equal(ConnectorStatus.Succeeded, connector.Status);
    }

    [DataContract]
    private sealed class RestoredConnector : DataConnector
    {
        /// <summary>
        /// Returning no sample set is a normal run, and it leads to the Succeeded status.
        /// </summary>
        protected override IReadOnlyList<DataConnectorAcquiredDataSamples> OnAcquire(IDataConnectorAcquisitionContext context) => [];
    }
}
