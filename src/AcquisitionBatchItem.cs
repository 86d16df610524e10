namespace FendaVia.Em2s;

/// <summary>
/// Represents a batch item used to acquire data from a source.
/// </summary>
public class AcquisitionBatchItem
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AcquisitionBatchItem"/> class.
    /// </summary>
    /// <param name="startDate">Acquisition start time.</param>
    /// <param name="endDate">Acquisition end time.</param>
    /// <param name="contextTimeSeries">Corresponding context time series.</param>
    public AcquisitionBatchItem(DateTime startDate, DateTime endDate,
        ICollection<DataConnectorAcquisitionContextTimeSeries>? contextTimeSeries)
    {
        StartDate = startDate;
        EndDate = endDate;
        // A null collection becomes an empty array, so consumers never need a null check.
        ContextTimeSeries = contextTimeSeries ?? Array.Empty<DataConnectorAcquisitionContextTimeSeries>();
    }

    /// <summary>
    /// Gets the acquisition start time.
    /// </summary>
    public DateTime StartDate { get; }
    
    /// <summary>
    /// Gets the acquisition end time.
    /// </summary>
    public DateTime EndDate { get; }

    /// <summary>
    /// Gets the context time series.
    /// </summary>
    public ICollection<DataConnectorAcquisitionContextTimeSeries> ContextTimeSeries { get; }
}
