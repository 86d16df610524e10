namespace FendaVia.Em2s;

/// <summary>
/// Helper class to acquire data in batches.
/// </summary>
public static class AcquisitionDataProviderHelper
{
    /// <summary>
    /// Acquire data from data source in batch.
    /// </summary>
    /// <param name="acquisitionContext">The source acquisition context.</param>
    /// <param name="action">The action to execute for each batch</param>
    /// <param name="maximumBatchSize">Optional maximum batch size.</param>
    /// <returns>A collection of acquired data samples.</returns>
    public static IEnumerable<DataConnectorAcquiredDataSamples<double>> AcquireDataInBatch(this IDataConnectorAcquisitionContext acquisitionContext, Func<IDataConnectorAcquisitionContext, DateTime, DateTime, IEnumerable<DataConnectorAcquisitionContextTimeSeries>, IEnumerable<DataConnectorAcquiredDataSamples<double>>> action, int maximumBatchSize = default)
    {
        // The batches are run eagerly and in order; all results are kept in memory until every
        // batch has finished.
        var result = new List<DataConnectorAcquiredDataSamples<double>>();
        foreach (var batchItem in acquisitionContext.CreateSmartAcquisitionBatchItems(maximumBatchSize))
        {
            result.AddRange(action.Invoke(acquisitionContext, batchItem.StartDate, batchItem.EndDate, batchItem.ContextTimeSeries));
        }

        return result;
    }

    /// <summary>
    /// Creates a smart acquisition batch based on a source context.
    /// Each batch can only contain context series sharing the same start and end time.
    /// </summary>
    /// <param name="acquisitionContext">The acquisition context.</param>
    /// <param name="maximumBatchSize">Optional maximum batch size.</param>
    /// <returns>A smart acquisition batch.</returns>
    public static IEnumerable<AcquisitionBatchItem> CreateSmartAcquisitionBatchItems(this IDataConnectorAcquisitionContext acquisitionContext, int maximumBatchSize = default)
    {
        // Series sharing the exact same start and end form one group, so each batch covers a
        // single interval.
        var contextTimeSeriesGroupedByIntervalTime =
            acquisitionContext.Sources.GroupBy(s => (s.StartTime, s.EndTime));

        foreach (var group in contextTimeSeriesGroupedByIntervalTime)
        {
            // A zero or negative maximum means no limit. For example, 250 series with a maximum of
            // 100 give batches of 100, 100 and 50 over the same interval.
            if (maximumBatchSize > 0 && group.Count() > maximumBatchSize)
            {
                var split = group.Split(maximumBatchSize);
                foreach (var items in split)
                {
                    yield return new AcquisitionBatchItem(group.Key.StartTime, group.Key.EndTime, items.ToArray());
                }
            }
            else
            {
                // The group is copied to an array so the batch does not depend on the lazy
                // grouping.
                yield return new AcquisitionBatchItem(group.Key.StartTime, group.Key.EndTime, group.ToArray());
            }
        }
    }
}
