using System.Globalization;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;

namespace CsvConnector;

/// <summary>
/// A data connector that reads a CSV file with the header <c>mnemonic,time,value</c>: times are local to the
/// connector's time zone, in whole seconds (ISO 8601), and an empty value is a missing sample.
/// </summary>
public sealed class CsvDataConnector(string path) : DataConnector
{
    /// <summary>
    /// Reads the rows of the file, without its header: mnemonic, time and value.
    /// </summary>
    public static IEnumerable<string[]> ReadRows(string path) => File.ReadLines(path).Skip(1).Where(line => line.Length > 0).Select(line => line.Split(','));

    /// <summary>
    /// Returns, for each context source, the rows of its series' mnemonic inside its window.
    /// </summary>
    protected override IReadOnlyList<DataConnectorAcquiredDataSamples> OnAcquire(IDataConnectorAcquisitionContext context)
    {
        var rows = ReadRows(path).ToLookup(row => row[0]);
        var result = new List<DataConnectorAcquiredDataSamples>();
        foreach (var source in context.Sources)
        {
            var samples = rows[source.TimeSeries.Mnemonic].Select(ToSample).Where(sample => this.IsInWindow(sample.Time, source)).ToList();
            if (samples.Count > 0)
            {
                result.Add(DataConnectorAcquiredDataSamples.Create((TimeSeriesBase<double>)source.TimeSeries, samples));
            }
        }

        return result;
    }

    private static DataConnectorAcquiredDataSample<double> ToSample(string[] row)
    {
        var time = DateTime.ParseExact(row[1], "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        return row[2].Length == 0
            ? DataConnectorAcquiredDataSample<double>.CreateMissing(time)
            : new DataConnectorAcquiredDataSample<double>(time, double.Parse(row[2], CultureInfo.InvariantCulture));
    }

    // A time that does not exist in the zone is handed on: the library skips it with a warning.
    private bool IsInWindow(DateTime localTime, DataConnectorAcquisitionContextTimeSeries source)
    {
        var utcTime = this.SystemTimeZone.ConvertTimeToUtc(localTime);
        return utcTime == null || (utcTime >= source.StartTime && utcTime <= source.EndTime);
    }
}

/// <summary>
/// The source of a series that <see cref="CsvDataConnector"/> fills.
/// </summary>
public sealed class CsvTimeSeriesSource(CsvDataConnector dataConnector) : TimeSeriesDataConnectorSource<double>
{
    /// <inheritdoc />
    protected override DataConnector DataConnectorCore => dataConnector;
}
