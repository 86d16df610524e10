/*
 * Checks the per-connector execution fault series, the alarm built on it, and what the first save
 * of a connector creates. Acquire runs one acquisition that either succeeds or throws a
 * TimeoutException from OnAcquire. The tests then read back the latest fault value, the alarms the
 * alarm manager has raised, or the entities saved to the store. The alarm cases seed the fault
 * series with samples timed around the current time, so that the alarm delay either is or is not
 * covered by an unbroken failure.
 */
using System.Reflection;
using FendaVia.Em2s.Alarms;
using FendaVia.Em2s.Entities;
using FendaVia.Em2s.ExecutionHost;
using FendaVia.Em2s.TimeSeries;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using static FendaVia.Em2s.Tests.TestHost;

namespace FendaVia.Em2s.Tests;

/// <summary>
/// Jobs 4 and 5: the execution fault series, the fault alarm, and the first save of a connector.
/// </summary>
public class FaultSeriesTests
{
    private readonly TestHost host = new();

    private TestDataConnector NewConnectorWithFaultSeries(TimeSpan? alarmDelay = null)
    {
        var connector = this.host.NewConnector();
        // A fresh, empty fault series, so it holds only what the test saves and what the
        // acquisitions write.
        connector.ExecutionFaultTimeSeries = new SystemTimeSeries();
        if (alarmDelay.HasValue)
        {
            connector.ConnectorFaultAlarms = new ConnectorFaultAlarms { Name = "Test connector fault", EnableAlarmGeneration = true, AlarmGenerationDelay = alarmDelay.Value, AlarmLevel = AlarmLevel.Critical };
        }

        return connector;
    }

    private void Acquire(TestDataConnector connector, bool fails, Action<IDataConnectorAcquisitionContext>? acquiring = null)
    {
        // A failing run always throws, replacing any acquiring action; the exception must reach
        // the caller exactly when a failure was asked for.
        connector.Acquiring = fails ? _ => throw new TimeoutException() : acquiring;
        var series = this.host.NewSeries(connector, "Power", Sample(Local(1, 10), 1));
        var exception = Record.Exception(() => this.host.AcquireUntil(connector, Utc(1, 12), series));
        Assert.Equal(fails, exception is TimeoutException);
    }

    /// <summary>
    /// A query at DateTime.MaxValue returns the latest sample; null means the series is still
    /// empty.
    /// </summary>
    private static double? LatestFault(Connector connector) => connector.ExecutionFaultTimeSeries.GetDataSampleAsync(new InstantTimeSeriesQuery(DateTime.MaxValue)).Result?.Value;

    private IReadOnlyList<(Alarm Alarm, DateTime Time)> Raised => this.host.Services.GetRequiredService<AlarmManager>().Raised;

    [Fact]
    public void EachFinalStatusWritesZeroOrOneToTheFaultSeriesButInProgressNothing()
    {
        var connector = this.NewConnectorWithFaultSeries();
        // Starts at -1 so that a null afterwards shows the callback ran and found the series
        // empty.
        double? duringAcquisition = -1;

        this.Acquire(connector, fails: false, _ => duringAcquisition = LatestFault(connector));

        Assert.Equal(0, LatestFault(connector));
        Assert.Null(duringAcquisition);
        this.Acquire(connector, fails: true);
        Assert.Equal(1, LatestFault(connector));
    }

    [Fact]
    public void FaultAlarmIsCreatedOnceRaisedOnFailureAndDeletedAfterASuccess()
    {
        // A failure in force since two minutes, a delay of one minute: the samples of one acquisition lie within the delay.
        var connector = this.NewConnectorWithFaultSeries(TimeSpan.FromMinutes(1));
        connector.ExecutionFaultTimeSeries.SaveDataSamplesAsync([DataSample.Create(DateTime.UtcNow.RoundToSeconds().AddMinutes(-2), 1.0)]).Wait();

        this.Acquire(connector, fails: true);
        this.Acquire(connector, fails: true);

        var alarm = Assert.Single(this.host.Services.GetRequiredService<IOptions<AlarmManagerOptions>>().Value.Alarms);
        Assert.Equal(connector.ConnectorFaultAlarms!.Id, alarm.Id);
        Assert.Equal(AlarmLevel.Critical, alarm.AlarmLevel);
        // Two failures raise the one alarm twice, while the alarm is registered in the options
        // only once.
        Assert.Equal(2, this.Raised.Count(raised => raised.Alarm == alarm));
        this.Acquire(connector, fails: false);
        // A success removes the alarm, so nothing stays raised.
        Assert.Empty(this.Raised);
    }

    [Fact]
    public void FaultAlarmNeedsAFailureInForceAtTheStartOfTheDelayAndNoSuccessSince()
    {
        var now = DateTime.UtcNow.RoundToSeconds();
        var failingSince = this.NewConnectorWithFaultSeries(TimeSpan.FromHours(1));
        // Failing since two hours ago: at the start of the one-hour delay the series already read
        // 1 and no 0 followed, so this connector alone raises.
        failingSince.ExecutionFaultTimeSeries.SaveDataSamplesAsync([DataSample.Create(now.AddHours(-2), 1.0)]).Wait();
        var recovered = this.NewConnectorWithFaultSeries(TimeSpan.FromHours(1));
        // A 0 half an hour ago is a success inside the delay, which keeps the alarm down.
        recovered.ExecutionFaultTimeSeries.SaveDataSamplesAsync([DataSample.Create(now.AddHours(-2), 1.0), DataSample.Create(now.AddMinutes(-30), 0.0)]).Wait();
        var newlyFailing = this.NewConnectorWithFaultSeries(TimeSpan.FromHours(1));
        // A 0 two hours ago means the failure only begins with this acquisition, after the start
        // of the delay.
        newlyFailing.ExecutionFaultTimeSeries.SaveDataSamplesAsync([DataSample.Create(now.AddHours(-2), 0.0)]).Wait();

        foreach (var connector in new[] { failingSince, recovered, newlyFailing })
        {
            this.Acquire(connector, fails: true);
        }

        Assert.Equal(failingSince.ConnectorFaultAlarms!.Id, Assert.Single(this.Raised).Alarm.Id);
    }

    [Fact]
    public void FirstSaveCreatesTheExecutionFaultSeriesAndALaterSaveAddsNothing()
    {
        var connector = this.host.NewConnector();
        var savingContext = this.host.Services.GetRequiredService<IEntitySavingContext>();
        var store = this.host.Services.GetRequiredService<EntityStore>();

        connector.Save(savingContext);
        connector.Save(savingContext);

        var series = Assert.Single(store.GetAll<SystemTimeSeries>());
        Assert.Equal("Execution fault", series.Name);
        Assert.Same(this.host.Services.GetRequiredService<IStandardQuantityService>().GetStandardQuantity(SystemQuantities.None), series.Quantity);
        Assert.IsType<NoneDataConnectorSource>(series.Source);
        Assert.Same(series, series.Source.TimeSeries);
        Assert.Same(connector, series.Parent);
        // The reference is read by reflection from a non-public property, so renaming that
        // property breaks this test.
        var reference = (EntityReference<SystemTimeSeries>)typeof(Connector).GetProperty("ExecutionFaultTimeSeriesReference", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(connector)!;
        Assert.Equal(series.Id, reference.Id);
    }
}
