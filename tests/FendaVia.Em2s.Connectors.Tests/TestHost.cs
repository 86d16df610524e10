/*
 * Supplies the connector, source and host used by the tests above. TestDataConnector answers
 * OnAcquire from samples registered per series, or from the Returning delegate, and records the
 * sources of every call. TestHost builds a service provider with the execution host and creates
 * connectors and series registered in its entity store. It also runs acquisitions up to an end
 * time and reads back the status service and the gauges.
 */
using System.Diagnostics;
using System.Diagnostics.Metrics;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.ExecutionHost;
using FendaVia.Em2s.TimeSeries;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Tests;

/// <summary>
/// A connector as the library's users write one: OnAcquire returns the samples given to it for each context source.
/// </summary>
public sealed class TestDataConnector : DataConnector
{
    /// <summary>
    /// Samples per series, filled by TestHost.NewSeries; a series with no entry is left out of the
    /// answer.
    /// </summary>
    public Dictionary<TimeSeriesBase, DataConnectorAcquiredDataSample<double>[]> Samples { get; } = [];

    /// <summary>
    /// The sources of every OnAcquire call, accumulated across calls and never cleared.
    /// </summary>
    public List<DataConnectorAcquisitionContextTimeSeries> Windows { get; } = [];

    /// <summary>Replaces the given samples by what it returns.</summary>
    public Func<IDataConnectorAcquisitionContext, IEnumerable<DataConnectorAcquiredDataSamples>>? Returning { get; set; }

    public TraceSource? Trace { get; set; }

    /// <summary>Runs inside OnAcquire before the samples are returned.</summary>
    public Action<IDataConnectorAcquisitionContext>? Acquiring { get; set; }

    /// <summary>
    /// One switch for all five propagation flags below.
    /// </summary>
    public bool Propagates { get; set; }

    public bool AllowsOutside { get; set; }

    public override bool PropagateSamplesStatus => this.Propagates;

    public override bool PropagateSamplesQuality => this.Propagates;

    public override bool PropagateSamplesTags => this.Propagates;

    public override bool PropagateSamplesUpdatedTime => this.Propagates;

    public override bool PropagateSamplesIsIgnored => this.Propagates;

    protected override bool AllowsDataAcquisitionOutsideInterval => this.AllowsOutside;

    protected override TraceSource TraceSource => this.Trace ?? base.TraceSource;

    protected override IReadOnlyList<DataConnectorAcquiredDataSamples> OnAcquire(IDataConnectorAcquisitionContext context)
    {
        // Sources are recorded before Acquiring runs, so they are kept even when it throws.
        this.Windows.AddRange(context.Sources);
        this.Acquiring?.Invoke(context);
        if (this.Returning != null)
        {
            return this.Returning(context).ToList();
        }

        // The cast assumes every series with samples holds double values, as those made by
        // NewSeries do.
        return context.Sources.Where(source => this.Samples.ContainsKey(source.TimeSeries))
            .Select(source => DataConnectorAcquiredDataSamples.Create((TimeSeriesBase<double>)source.TimeSeries, this.Samples[source.TimeSeries]))
            .ToList();
    }
}

public sealed class TestSource(DataConnector dataConnector) : TimeSeriesDataConnectorSource<double>
{
    protected override DataConnector DataConnectorCore => dataConnector;
}

/// <summary>
/// The program's stand-in with its services, and the helpers that create what a caller creates.
/// </summary>
public sealed class TestHost
{
    /// <summary>
    /// The options callback goes to AddExecutionHost together with a UTC system time zone.
    /// </summary>
    public TestHost(Action<FirstAcquisitionDataConnectorOptions>? firstAcquisition = null)
    {
        this.Services = new ServiceCollection().AddExecutionHost(TimeZoneInfo.Utc, firstAcquisition).BuildServiceProvider();
        this.Context = this.Services.GetRequiredService<IExecutionContext>();
    }

    public ServiceProvider Services { get; }

    public IExecutionContext Context { get; }

    /// <summary>
    /// Year and month are fixed while day and hour vary, so Utc(1, 9) is 09:00 on day 1 of that
    /// month.
    /// </summary>
    public static DateTime Utc(int day, int hour, int minute = 0, int second = 0) => new(2024, 3, day, hour, minute, second, DateTimeKind.Utc);

    /// <summary>
    /// The same time as Utc but of unspecified kind, the form the connector's samples use.
    /// </summary>
    public static DateTime Local(int day, int hour, int minute = 0, int second = 0) => new(2024, 3, day, hour, minute, second, DateTimeKind.Unspecified);

    public static DataConnectorAcquiredDataSample<double> Sample(DateTime localTime, double value) => new(localTime, value);

    /// <summary>
    /// With no time zone id, SystemTimeZone is left null.
    /// </summary>
    public TestDataConnector NewConnector(string? timeZoneId = null) => new()
    {
        Name = "Test connector",
        ServiceProvider = this.Services,
        SystemTimeZone = timeZoneId == null ? null! : new SystemTimeZone(timeZoneId),
    };

    public ScalarTimeSeries NewSeries(DataConnector connector, string name, params DataConnectorAcquiredDataSample<double>[] samples)
    {
        var series = new ScalarTimeSeries { Name = name, Source = new TestSource(connector) };
        if (samples.Length > 0)
        {
            ((TestDataConnector)connector).Samples[series] = samples;
        }

        // Adding the series to the store lets the host's services find it.
        this.Services.GetRequiredService<EntityStore>().Add(series);
        return series;
    }

    /// <summary>
    /// Result blocks on the asynchronous status call.
    /// </summary>
    public ConnectorStatus StoredStatus(Connector connector) => this.Services.GetRequiredService<IConnectorStatusService>().GetConnectorStatusAsync(connector).Result;

    /// <summary>
    /// Reads the connector gauges of this host's meter, by instrument name.
    /// </summary>
    public Dictionary<string, double> ReadGauges()
    {
        var values = new Dictionary<string, double>();
        var meterFactory = this.Services.GetRequiredService<IMeterFactory>();
        using var listener = new MeterListener();
        listener.InstrumentPublished = (instrument, meterListener) =>
        {
            // A meter made by a meter factory has that factory as its scope, so only this host's
            // instruments are enabled, not those of other hosts.
            if (ReferenceEquals(instrument.Meter.Scope, meterFactory))
            {
                meterListener.EnableMeasurementEvents(instrument);
            }
        };
        listener.SetMeasurementEventCallback<int>((instrument, value, _, _) => values[instrument.Name] = value);
        listener.SetMeasurementEventCallback<double>((instrument, value, _, _) => values[instrument.Name] = value);
        listener.Start();
        // Observable gauges report only when polled; this call polls them once, and the listener
        // is disposed on return.
        listener.RecordObservableInstruments();
        return values;
    }

    public DataConnectorAcquisitionResults AcquireUntil(DataConnector connector, DateTime endTime, params TimeSeriesBase[] series)
    {
        // Options built for the given end, with each series then added as a source.
        var options = DataConnectorAcquisitionOptions.Until(endTime);
        foreach (var timeSeries in series)
        {
            options.TimeSeriesSources.Add(timeSeries);
        }

        return connector.Acquire(this.Context, options);
    }
}

public sealed class ListProgress : IProgress
{
    public List<string> Messages { get; } = [];

    /// <summary>
    /// Messages are kept in the order they are reported.
    /// </summary>
    public void Report(string message) => this.Messages.Add(message);
}
