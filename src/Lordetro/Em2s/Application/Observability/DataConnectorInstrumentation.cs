/*
 * Metrics for data connectors are published through a meter named "Em2s.DataConnectors" as five
 * observable gauges: status, acquired data samples, acquired time series, faulted time series and
 * acquisition duration. Each Set method builds a measurement tagged with the connector name and
 * stores it in that gauge's dictionary under the connector id. The gauges pull the stored values
 * only when a metrics listener collects. Nothing is ever removed, so a connector keeps reporting
 * its last value until it is overwritten.
 */
using System.Collections.Concurrent;
using System.Diagnostics.Metrics;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.Observability;

public class DataConnectorInstrumentation
{
    public const string MeterName = "Em2s.DataConnectors";
    public const string DataConnectorStatusCounterName = "em2s_data_connector_status";
    public const string TotalNumberAcquiredTimeSeriesGaugeName = "em2s_data_connector_total_number_acquired_time_series";
    public const string TotalOfNumberAcquiredDataSamplesGaugeName = "em2s_data_connector_total_number_acquired_data_samples";
    public const string DataAcquisitionDurationGaugeName = "em2s_data_connector_data_acquisition_duration";
    public const string TotalNumberFaultedTimeSeriesGaugeName = "em2s_data_connector_total_number_faulted_time_series";

    private const string ConnectorNameTag = "ConnectorName";

    private readonly Meter meter;
    private readonly ObservableGauge<int> dataConnectorStatusCounter;
    private readonly ObservableGauge<int> totalNumberAcquiredDataSamplesGauge;
    private readonly ObservableGauge<int> totalNumberAcquiredTimeSeriesGauge;
    private readonly ObservableGauge<int> totalNumberFaultedTimeSeriesGauge;
    private readonly ObservableGauge<double> dataAcquisitionDurationGauge;

    /// <summary>
    /// There is one dictionary per gauge, keyed by connector id, so each connector holds at most
    /// one measurement per gauge. ConcurrentDictionary lets Set calls run alongside collection
    /// callbacks.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, Measurement<int>> status = new();
    private readonly ConcurrentDictionary<Guid, Measurement<int>> acquiredDataSamples = new();
    private readonly ConcurrentDictionary<Guid, Measurement<int>> acquiredTimeSeries = new();
    private readonly ConcurrentDictionary<Guid, Measurement<int>> faultedTimeSeries = new();
    private readonly ConcurrentDictionary<Guid, Measurement<double>> acquisitionDuration = new();

    public DataConnectorInstrumentation(IMeterFactory meterFactory)
    {
        meter = meterFactory.Create(MeterName);

        // Each callback captures its dictionary and returns its Values at collection time, which
        // is a snapshot copy of the stored measurements.
        dataConnectorStatusCounter =
            meter.CreateObservableGauge(DataConnectorStatusCounterName, () => status.Values);
        totalNumberAcquiredDataSamplesGauge =
            meter.CreateObservableGauge(TotalOfNumberAcquiredDataSamplesGaugeName, () => acquiredDataSamples.Values);
        totalNumberAcquiredTimeSeriesGauge =
            meter.CreateObservableGauge(TotalNumberAcquiredTimeSeriesGaugeName, () => acquiredTimeSeries.Values);
        dataAcquisitionDurationGauge =
            meter.CreateObservableGauge(DataAcquisitionDurationGaugeName, () => acquisitionDuration.Values);
        totalNumberFaultedTimeSeriesGauge =
            meter.CreateObservableGauge(TotalNumberFaultedTimeSeriesGaugeName, () => faultedTimeSeries.Values);
    }

    public void SetDataConnectorStatus(DataConnector dataConnector, ConnectorStatus connectorStatus)
    {
        // The status is reported as the enum's underlying integer value.
        var measurement = new Measurement<int>((int)connectorStatus, GetTags(dataConnector));
        
        // The update factory ignores the old value, so the last call wins; for example, Running
        // and then Stopped for the same id leaves only Stopped.
        status.AddOrUpdate(
            key: dataConnector.Id,
            addValue: measurement,
            updateValueFactory: (_, _) => measurement);
    }
    
    public void SetTotalAcquiredDataSamplesCount(DataConnector dataConnector, int count)
    {
        var measurement = new Measurement<int>(count, GetTags(dataConnector));
        
        acquiredDataSamples.AddOrUpdate(
            key: dataConnector.Id,
            addValue: measurement,
            updateValueFactory: (_, _) => measurement);
    }
    
    public void SetAcquiredTimeSeriesCount(DataConnector dataConnector, int count)
    {
        var measurement = new Measurement<int>(count, GetTags(dataConnector));
        
        acquiredTimeSeries.AddOrUpdate(
            key: dataConnector.Id,
            addValue: measurement,
            updateValueFactory: (_, _) => measurement);
    }
    
    public void SetFaultedTimeSeriesCount(DataConnector dataConnector, int count)
    {
        var measurement = new Measurement<int>(count, GetTags(dataConnector));
        
        faultedTimeSeries.AddOrUpdate(
            key: dataConnector.Id,
            addValue: measurement,
            updateValueFactory: (_, _) => measurement);
    }

    public void SetAcquisitionDuration(DataConnector dataConnector, double duration)
    {
        var measurement = new Measurement<double>(duration, GetTags(dataConnector));
        
        acquisitionDuration.AddOrUpdate(
            key: dataConnector.Id,
            addValue: measurement,
            updateValueFactory: (_, _) => measurement);
    }
    
    /// <summary>
    /// The only tag is the connector name. Entries are keyed by id, so two connectors with the same
    /// name produce two measurements carrying identical tags.
    /// </summary>
    private static IEnumerable<KeyValuePair<string, object?>> GetTags(DataConnector dataConnector)
    {
        return
        [
            new KeyValuePair<string, object?>(ConnectorNameTag, dataConnector.Name)
        ];
    }
}
