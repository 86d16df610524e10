/*
 * Checks the status a connector reaches after an acquisition, both as stored by the status service
 * and as published on the instrumentation gauges. Success, reported warnings and faulted series,
 * an exception from OnAcquire, cancellation and a nested call each end in their own status, read
 * back through StoredStatus and ReadGauges. The last test shows that the connector asks the
 * service for its status once and keeps the answer.
 */
using Lordetro.Em2s.Application.Observability;
using FendaVia.Em2s.TimeSeries;
using Microsoft.Extensions.DependencyInjection;
using static FendaVia.Em2s.Tests.TestHost;

namespace FendaVia.Em2s.Tests;

/// <summary>
/// Job 3: the connector status, in the status service and in the gauges.
/// </summary>
public class StatusTests
{
    private readonly TestHost host = new();

    [Fact]
    public void SucceededAcquisitionIsSeenInTheStatusServiceAndTheGauges()
    {
        var connector = this.host.NewConnector();
        var power = this.host.NewSeries(connector, "Power", Sample(Local(1, 10), 1), Sample(Local(1, 11), 2));
        var flow = this.host.NewSeries(connector, "Flow", Sample(Local(1, 10), 3));

        this.host.AcquireUntil(connector, Utc(1, 12), power, flow);

        Assert.Equal(ConnectorStatus.Succeeded, this.host.StoredStatus(connector));
        Assert.Equal(ConnectorStatus.Succeeded, connector.Status);
        var gauges = this.host.ReadGauges();
        // The status gauge carries the integer value of the enum.
        Assert.Equal((int)ConnectorStatus.Succeeded, gauges[DataConnectorInstrumentation.DataConnectorStatusCounterName]);
        // Two series acquired with two plus one samples, and none faulted.
        Assert.Equal(2, gauges[DataConnectorInstrumentation.TotalNumberAcquiredTimeSeriesGaugeName]);
        Assert.Equal(0, gauges[DataConnectorInstrumentation.TotalNumberFaultedTimeSeriesGaugeName]);
        Assert.Equal(3, gauges[DataConnectorInstrumentation.TotalOfNumberAcquiredDataSamplesGaugeName]);
        // Only a non-negative duration is asserted, as its value depends on the run time.
        Assert.True(gauges[DataConnectorInstrumentation.DataAcquisitionDurationGaugeName] >= 0);
    }

    [Fact]
    public void WarningOrFaultedSeriesGiveWarningButAnErrorAloneDoesNot()
    {
        var warned = this.host.NewConnector();
        warned.Acquiring = context => context.ReportWarning("Value {0} looks odd", 7);
        var faulted = this.host.NewConnector();
        var erred = this.host.NewConnector();
        erred.Acquiring = context => context.ReportError("Something {0} failed", "else");
        var mismatched = this.host.NewSeries(faulted, "Mismatched", Sample(Local(1, 10), 1));
        // A power quantity with a length unit faults this series during acquisition, so none of
        // its samples are acquired.
        mismatched.Quantity = new Quantity { Unit = new Unit("W", "Power", 1) };
        ((TestSource)mismatched.Source).DataUnit = new Unit("m", "Length", 1);

        this.host.AcquireUntil(warned, Utc(1, 12), this.host.NewSeries(warned, "Power", Sample(Local(1, 10), 1)));
        var results = this.host.AcquireUntil(faulted, Utc(1, 12), mismatched);
        this.host.AcquireUntil(erred, Utc(1, 12), this.host.NewSeries(erred, "Power", Sample(Local(1, 10), 1)));

        Assert.Equal(ConnectorStatus.Warning, this.host.StoredStatus(warned));
        Assert.Equal(ConnectorStatus.Warning, this.host.StoredStatus(faulted));
        Assert.Same(mismatched, Assert.Single(results.FaultedTimeSeries).TimeSeries);
        Assert.Empty(results.AcquiredTimeSeries);
        // An error reported through the context, with nothing else wrong, still ends in Succeeded.
        Assert.Equal(ConnectorStatus.Succeeded, this.host.StoredStatus(erred));
    }

    [Fact]
    public void ExceptionOfOnAcquireReachesTheCallerAndTheStatusIsFailed()
    {
        var connector = this.host.NewConnector();
        connector.Acquiring = _ => throw new TimeoutException("source down");

        // The exception comes out unchanged, with its own type and message, and the Failed status
        // is still stored.
        var exception = Assert.Throws<TimeoutException>(() => this.host.AcquireUntil(connector, Utc(1, 12), this.host.NewSeries(connector, "Power")));

        Assert.Equal("source down", exception.Message);
        Assert.Equal(ConnectorStatus.Failed, this.host.StoredStatus(connector));
        Assert.Equal((int)ConnectorStatus.Failed, this.host.ReadGauges()[DataConnectorInstrumentation.DataConnectorStatusCounterName]);
    }

    [Fact]
    public void CancelledAcquisitionLeavesTheStatusUnknown()
    {
        var connector = this.host.NewConnector();
        var series = this.host.NewSeries(connector, "Power", Sample(Local(1, 10), 1));
        // The token is cancelled before the acquisition starts.
        var options = new DataConnectorAcquisitionOptions(null, Utc(1, 12), new CancellationToken(canceled: true));
        options.TimeSeriesSources.Add(series);

        // ThrowsAny also accepts types derived from OperationCanceledException.
        Assert.ThrowsAny<OperationCanceledException>(() => connector.Acquire(this.host.Context, options));

        Assert.Equal(ConnectorStatus.Unknown, connector.Status);
        Assert.Equal((int)ConnectorStatus.Unknown, this.host.ReadGauges()[DataConnectorInstrumentation.DataConnectorStatusCounterName]);
        // No sample was saved, so the series still has no last sample time.
        Assert.Null(series.LastDataSampleTime);
    }

    [Fact]
    public void SecondAcquireWhileOneRunsIsRefused()
    {
        var connector = this.host.NewConnector();
        var series = this.host.NewSeries(connector, "Power", Sample(Local(1, 10), 1));
        Exception? refused = null;
        ConnectorStatus? during = null;
        connector.Acquiring = _ =>
        {
            during = this.host.StoredStatus(connector);
            // Record.Exception keeps the refusal inside the callback, so the outer acquisition
            // goes on and completes.
            refused = Record.Exception(() => this.host.AcquireUntil(connector, Utc(1, 12), series));
        };

        this.host.AcquireUntil(connector, Utc(1, 12), series);

        Assert.IsType<InvalidOperationException>(refused);
        Assert.Equal(ConnectorStatus.InProgress, during);
        connector.Acquiring = null;
        // A later run to 13:00 succeeds, so the refusal did not leave the connector blocked.
        this.host.AcquireUntil(connector, Utc(1, 13), series);
        Assert.Equal(ConnectorStatus.Succeeded, this.host.StoredStatus(connector));
    }

    [Fact]
    public void StatusIsAskedOfTheServiceOnceThenKept()
    {
        var connector = this.host.NewConnector();
        var service = this.host.Services.GetRequiredService<IConnectorStatusService>();
        service.SetConnectorStatusAsync(connector, ConnectorStatus.Failed).Wait();

        // The first read takes Failed from the service.
        Assert.Equal(ConnectorStatus.Failed, connector.Status);
        service.SetConnectorStatusAsync(connector, ConnectorStatus.Succeeded).Wait();
        // The service now holds Succeeded, but the connector keeps the value it read first.
        Assert.Equal(ConnectorStatus.Failed, connector.Status);
    }
}
