/*
 * Bundles the outcome of one acquisition run: the time series that delivered samples, the ones
 * that failed with an exception, and the total sample count. The constructor checks the items of
 * both lists, keeps them as read-only collections and sums the acquired sample counts. It also
 * projects each acquired series into the obsolete per-series result type, so the older TimeSeries
 * property still answers. All values are computed once at construction and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
// ReSharper disable CSharpWarnings::CS0612
namespace FendaVia.Em2s
{
    public sealed class DataConnectorAcquisitionResults
    {
        [Obsolete("Used for compatibility reason")]
        private readonly ReadOnlyCollection<DataConnectorAcquisitionTimeSeriesResults> timeSeries;
        private readonly ReadOnlyCollection<DataConnectorAcquiredTimeSeries> acquiredTimeSeries;
        private readonly ReadOnlyCollection<DataConnectorFaultedTimeSeries> faultedTimeSeries;
        private readonly int dataSampleCount;
        public DataConnectorAcquisitionResults(IReadOnlyList<DataConnectorAcquiredTimeSeries> acquiredTimeSeries, IReadOnlyList<DataConnectorFaultedTimeSeries> faultedTimeSeries)
        {
            ValidationHelper.AllItemsAreNotNull(acquiredTimeSeries, "acquiredTimeSeries");
            ValidationHelper.AllItemsAreNotNull(faultedTimeSeries, "faultedTimeSeries");
            this.acquiredTimeSeries = acquiredTimeSeries.ToReadOnlyCollection();
            this.faultedTimeSeries = faultedTimeSeries.ToReadOnlyCollection();
            // Only acquired series count here and faulted ones add nothing. For example, acquired
            // series with 10 and 5 samples give 15, and an empty list gives 0.
            dataSampleCount = acquiredTimeSeries.Sum(ts => ts.DataSampleCount);
            // Each projected item goes through the obsolete result constructor, which rejects a
            // count that is not above zero and times that are not UTC whole seconds in order.
            timeSeries = new ReadOnlyCollection<DataConnectorAcquisitionTimeSeriesResults>(acquiredTimeSeries.Select(acquired =>
            {
                return new DataConnectorAcquisitionTimeSeriesResults(acquired.Instance, acquired.DataSampleCount, acquired.FirstDataSampleTime, acquired.LastDataSampleTime);
            }).ToList());
        }
        [Obsolete("Use the AcquiredTimeSeries property instead")]
        public ReadOnlyCollection<DataConnectorAcquisitionTimeSeriesResults> TimeSeries => timeSeries;
        public ReadOnlyCollection<DataConnectorAcquiredTimeSeries> AcquiredTimeSeries => acquiredTimeSeries;
        public ReadOnlyCollection<DataConnectorFaultedTimeSeries> FaultedTimeSeries => faultedTimeSeries;
        public int DataSampleCount => dataSampleCount;
    }
}
