/*
 * Acquires a CSV file once and prints what the library stored. It reads the arguments, builds an
 * execution host in the Paris time zone that acquires from a fixed absolute start, then configures
 * a CSV connector whose first save creates its fault series, which is then bound. One scalar
 * series per distinct mnemonic in the file is registered with the store and with the acquisition
 * options before a single acquisition up to the end time. Afterwards every series' samples, the
 * acquired and faulted summaries, the connector status and the raised alarms are written to the
 * console.
 */
using System.Diagnostics;
using System.Globalization;
using CsvConnector;
using FendaVia.Em2s;
using FendaVia.Em2s.Alarms;
using FendaVia.Em2s.Entities;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.ExecutionHost;
using FendaVia.Em2s.TimeSeries;
using Microsoft.Extensions.DependencyInjection;

// A missing file argument or more than two arguments ends the program with exit code 2.
if (args.Length is < 1 or > 2)
{
    Console.Error.WriteLine("usage: CsvConnector <file.csv> [end time, UTC, ISO 8601; default now]");
    return 2;
}

var path = args[0];
var endTime = args.Length > 1
    ? DateTime.Parse(args[1], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal).RoundToSeconds()
    : DateTimeHelper.UtcNowInSeconds;
// The same zone is given to the host and to the connector, so local CSV times and host times
// agree.
var paris = TimeZoneInfo.FindSystemTimeZoneById("Europe/Paris");

// The trace source starts off, so without these lines the library's execution trace stays silent.
ExecutionApplicationTrace.Source.Switch.Level = SourceLevels.Information;
ExecutionApplicationTrace.Source.Listeners.Add(new ConsoleTraceListener());

// The program's services: the whole file is acquired at the first acquisition.
var services = new ServiceCollection()
    .AddExecutionHost(paris, options =>
    {
        options.DefaultAcquisitionStrategy = DataConnectorAcquisitionStrategy.Absolute;
        options.AbsoluteAcquisitionDate = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    })
    .BuildServiceProvider();
var store = services.GetRequiredService<EntityStore>();

var connector = new CsvDataConnector(path)
{
    Name = "CSV readings",
    ServiceProvider = services,
    SystemTimeZone = new SystemTimeZone(paris),
    ConnectorFaultAlarms = new ConnectorFaultAlarms { Name = "CSV readings fault", EnableAlarmGeneration = true, AlarmLevel = AlarmLevel.Warning },
};

// The first save creates the execution fault series; the program then binds it, as the loading program would.
connector.Save(services.GetRequiredService<IEntitySavingContext>());
// Single throws if the save created no series parented to the connector, or more than one.
connector.ExecutionFaultTimeSeries = store.GetAll<SystemTimeSeries>().Single(series => series.Parent == connector);

// The file is read a second time here; each mnemonic yields one series, in order of first
// appearance.
var allSeries = CsvDataConnector.ReadRows(path).Select(row => row[0]).Distinct()
    .Select(mnemonic => new ScalarTimeSeries { Name = mnemonic, Mnemonic = mnemonic, Source = new CsvTimeSeriesSource(connector) })
    .ToList();
var acquisitionOptions = DataConnectorAcquisitionOptions.Until(endTime, CancellationToken.None, new ConsoleProgress());
foreach (var series in allSeries)
{
    store.Add(series);
    acquisitionOptions.TimeSeriesSources.Add(series);
}

DataConnectorAcquisitionResults? results = null;
// A failed acquisition is caught so the stored samples, status and alarms are still printed;
// results then stays null.
try
{
    results = connector.Acquire(services.GetRequiredService<IExecutionContext>(), acquisitionOptions);
}
catch (Exception exception)
{
    Console.WriteLine($"Acquisition failed: {exception.Message}");
}

// The fault series is appended so its samples print too.
foreach (var series in allSeries.Append<TimeSeriesBase<double>>(connector.ExecutionFaultTimeSeries))
{
    Console.WriteLine($"Series '{series.Name}':");
    foreach (var sample in series.GetDataSamplesAsync(new IntervalTimeSeriesQuery(DateTime.MinValue, DateTime.MaxValue)).Result)
    {
        Console.WriteLine($"  {DateTimeHelper.ToStringIso8601Format(sample.Time)} {(sample.IsMissing ? "missing" : sample.Value.ToString(CultureInfo.InvariantCulture))}");
    }
}

foreach (var acquired in results?.AcquiredTimeSeries ?? [])
{
    Console.WriteLine($"Acquired '{acquired.Instance.Name}': {acquired.DataSampleCount} samples from {DateTimeHelper.ToStringIso8601Format(acquired.FirstDataSampleTime)} to {DateTimeHelper.ToStringIso8601Format(acquired.LastDataSampleTime)}");
}

// With null results both summary loops run over an empty sequence.
foreach (var faulted in results?.FaultedTimeSeries ?? [])
{
    Console.WriteLine($"Faulted '{faulted.TimeSeries.Name}': {faulted.Exception.Message}");
}

Console.WriteLine($"Connector status: {connector.Status}");
var raised = services.GetRequiredService<AlarmManager>().Raised;
Console.WriteLine($"Alarms raised: {(raised.Count == 0 ? "none" : string.Join(", ", raised.Select(alarm => $"{alarm.Alarm.Name} ({alarm.Alarm.AlarmLevel}) at {DateTimeHelper.ToStringIso8601Format(alarm.Time)}")))}");
return 0;

/// <summary>
/// Writes the progress of the acquisition to the console.
/// </summary>
internal sealed class ConsoleProgress : IProgress
{
    public void Report(string message) => Console.WriteLine($"Progress: {message}");
}
