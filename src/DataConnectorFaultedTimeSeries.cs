/*
 * Records one time series whose acquisition failed, together with the exception that caused it;
 * both are required and fixed at construction. DataConnectorAcquisitionResults keeps a list of
 * these next to the acquired series.
 */
using System;
using FendaVia.Em2s.TimeSeries;
namespace FendaVia.Em2s
{
    public sealed class DataConnectorFaultedTimeSeries
    {
        private readonly TimeSeriesBase timeSeries;
        private readonly Exception exception;
        public DataConnectorFaultedTimeSeries(TimeSeriesBase timeSeries, Exception exception)
        {
            ValidationHelper.IsNotNull(timeSeries, "timeSeries");
            ValidationHelper.IsNotNull(exception, "exception");
            this.timeSeries = timeSeries;
            this.exception = exception;
        }
        public TimeSeriesBase TimeSeries => timeSeries;
        public Exception Exception => exception;
    }
}
