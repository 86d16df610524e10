/*
 * Checks how the acquisition window of each series is chosen and how acquisition times persist.
 * Every window a connector receives is read back from connector.Windows. Windows given for single
 * series in the options must lie inside the acquisition interval. The end and run times saved to
 * the execution repository are filled back into a new connector instance that has the same id.
 */
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;
using Microsoft.Extensions.DependencyInjection;
using static FendaVia.Em2s.Tests.TestHost;

namespace FendaVia.Em2s.Tests;

/// <summary>
/// Job 2: the acquisition window of each series, and the acquisition times kept in the execution repository.
/// </summary>
public class AcquisitionWindowTests
{
    // The first-acquisition strategy starts two hours before the end.
    private readonly TestHost host = new(options => options.RelativeAcquisitionTimeSpan = TimeSpan.FromHours(2));

    [Fact]
    public void WindowStartsAfterTheLastReceivedValueOrAtTheStrategyStartWhicheverIsLater()
    {
        var connector = this.host.NewConnector();
        var early = this.host.NewSeries(connector, "Early");
        early.SaveDataSamplesAsync([DataSample.Create(Utc(1, 9), 1.0)]).Wait();
        var late = this.host.NewSeries(connector, "Late");
        late.SaveDataSamplesAsync([DataSample.Create(Utc(1, 11), 1.0)]).Wait();

        this.host.AcquireUntil(connector, Utc(1, 12), early, late);

        // Early's last value is at 09:00, before the strategy start of 10:00, so its window starts
        // at 10:00. Late's last value is at 11:00, so its window starts one second later, at
        // 11:00:01.
        Assert.Equal([(Utc(1, 10), Utc(1, 12)), (Utc(1, 11, 0, 1), Utc(1, 12))], connector.Windows.Select(w => (w.StartTime, w.EndTime)));
    }

    [Fact]
    public void ExtendedWindowWidensByTheReacquisitionAndPredictiveWindowsButAnEmptyWindowIsSkipped()
    {
        var connector = this.host.NewConnector();
        connector.ReacquisitionWindow = TimeSpan.FromHours(1);
        connector.PredictiveAcquisitionWindow = TimeSpan.FromMinutes(30);
        var series = this.host.NewSeries(connector, "Power");
        var ahead = this.host.NewSeries(connector, "Ahead");
        // RoundToSeconds keeps the time in whole seconds. This sample lies a day ahead, so the
        // window of this series starts after its own end.
        ahead.SaveDataSamplesAsync([DataSample.Create(DateTime.UtcNow.AddDays(1).RoundToSeconds(), 1.0)]).Wait();
        var options = DataConnectorAcquisitionOptions.UntilNow();
        options.TimeSeriesSources.Add(series);
        options.TimeSeriesSources.Add(ahead);

        connector.Acquire(this.host.Context, options);

        var window = Assert.Single(connector.Windows);
        Assert.Same(series, window.TimeSeries);
        // The strategy start is end − 2 h; the reacquisition window moves it back a further hour
        // to end − 3 h, and the predictive window moves the end 30 minutes forward. The series
        // ahead got an empty window and was skipped.
        Assert.Equal((options.EndTime.AddHours(-3), options.EndTime.AddMinutes(30)), (window.StartTime, window.EndTime));
    }

    [Fact]
    public void PerSeriesWindowsMustLieInsideTheAcquisitionInterval()
    {
        var connector = this.host.NewConnector();
        var series = this.host.NewSeries(connector, "Power");
        var options = new DataConnectorAcquisitionOptions(Utc(1, 8), Utc(1, 12));

        // A window starting at 07:00, before the interval start of 08:00, is refused.
        Assert.Throws<ArgumentException>(() => options.TimeSeriesSources.Add(series, Utc(1, 7), Utc(1, 12)));
        Assert.Throws<ArgumentException>(() => options.TimeSeriesSources.Add(series, Utc(1, 8), Utc(1, 13)));
        // AddUntil is refused on options built with a start time, while on options from Until it
        // is accepted as long as the end lies inside.
        Assert.Throws<ArgumentException>(() => options.TimeSeriesSources.AddUntil(series, Utc(1, 11)));
        // A start after the end is an out-of-range error rather than an argument error.
        Assert.Throws<ArgumentOutOfRangeException>(() => options.TimeSeriesSources.Add(series, Utc(1, 11), Utc(1, 10)));
        options.TimeSeriesSources.Add(series, Utc(1, 9), Utc(1, 10));

        connector.Acquire(this.host.Context, options);

        Assert.Equal((Utc(1, 9), Utc(1, 10)), (connector.Windows.Single().StartTime, connector.Windows.Single().EndTime));
        var until = DataConnectorAcquisitionOptions.Until(Utc(1, 12));
        Assert.Throws<ArgumentException>(() => until.TimeSeriesSources.AddUntil(series, Utc(1, 13)));
        Assert.Equal(Utc(1, 11), until.TimeSeriesSources.AddUntil(series, Utc(1, 11)).EndTime);
    }

    [Fact]
    public void AcquisitionTimesAreSavedToAndFilledBackFromTheExecutionRepository()
    {
        var connector = this.host.NewConnector();
        var series = this.host.NewSeries(connector, "Power", Sample(Local(1, 11), 1));
        var before = DateTime.UtcNow.RoundToSeconds().AddSeconds(-1);

        this.host.AcquireUntil(connector, Utc(1, 12), series);

#pragma warning disable CS0618 // LastAcquisitionEndTime is obsolete but still kept.
        // The saved end time is the requested end of 12:00, not the time of the last sample.
        Assert.Equal(Utc(1, 12), connector.LastAcquisitionEndTime);
        // The run time is the current clock in whole seconds, so a margin of one second is allowed
        // on each side.
        Assert.InRange(connector.LastAcquisitionTime!.Value, before, DateTime.UtcNow.AddSeconds(1));

        // The program loads the same connector again: a new instance with the same id and no acquisition time.
        var reloaded = this.host.NewConnector();
        // The id is copied by reflection so that the new instance matches the state the repository
        // saved for the first one.
        typeof(EntityBase).GetProperty(nameof(EntityBase.Id))!.SetValue(reloaded, connector.Id);
        this.host.AcquireUntil(reloaded, Utc(2, 12), this.host.NewSeries(reloaded, "Empty"));

        // The end time filled back is kept, even though this run ends a day later with a series
        // that returned nothing.
        Assert.Equal(Utc(1, 12), reloaded.LastAcquisitionEndTime);
#pragma warning restore CS0618
        Assert.True(reloaded.LastAcquisitionTime >= connector.LastAcquisitionTime);
        var repository = this.host.Services.GetRequiredService<IExecutionRepository>();
        var stored = this.host.NewConnector();
        typeof(EntityBase).GetProperty(nameof(EntityBase.Id))!.SetValue(stored, connector.Id);
        // A third instance filled straight from the repository shows that the second run saved its
        // run time.
        repository.Fill(stored);
        Assert.Equal(reloaded.LastAcquisitionTime, stored.LastAcquisitionTime);
    }
}
