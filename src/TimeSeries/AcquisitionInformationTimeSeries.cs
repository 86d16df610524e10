/*
 * Snapshot of a time series' acquisition state: its connector, the series, the time of its last
 * received value, and how long ago that value arrived. The constructor reads these from the source
 * once, so the snapshot keeps those values. The delay must be null or a non-negative span in whole
 * seconds.
 */
using System;
using System.Diagnostics.Contracts;
namespace FendaVia.Em2s.TimeSeries
{
    public sealed class AcquisitionInformationTimeSeries
	{
        private readonly DataConnector dataConnector;
        private readonly TimeSpan? delay;
        private readonly DateTime? timeOfLastReceivedValue;
        private readonly TimeSeriesBase timeSeries;
        public AcquisitionInformationTimeSeries(IDataConnectorTimeSeriesSource source, TimeSpan? delay)
		{
			ValidationHelper.IsNotNull(source, "source");
            ValidationHelper.HasNoMillisecond(delay, "delay");
            // GetAcquisitionInformation clamps negative delays to zero before calling, which keeps
            // this requirement.
            ContractReboot.Requires<ArgumentOutOfRangeException>(!delay.HasValue || delay.Value >= TimeSpan.Zero);

            dataConnector = source.DataConnector;
            timeOfLastReceivedValue = source.TimeOfLastReceivedValue;
            timeSeries = source.TimeSeries;
            this.delay = delay;
		}
        public DataConnector DataConnector => dataConnector;
        public DateTime? TimeOfLastReceivedValue => timeOfLastReceivedValue;
        public TimeSeriesBase TimeSeries => timeSeries;
        public TimeSpan? Delay => delay;
	}
}
