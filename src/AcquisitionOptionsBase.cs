using System.Diagnostics.Contracts;
using System.Threading;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Base class for all data acquisition options.
    /// </summary>
    public abstract class AcquisitionOptionsBase
    {
        private readonly CancellationToken cancellationToken;
        private readonly IProgress progress;
        private readonly IntervalTime intervalTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionOptionsBase"/> class.
        /// </summary>
        /// <param name="startTime">The acquisition start time.</param>
        /// <param name="endTime">The acquisition end time.</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <param name="progress">The progress handler.</param>
        protected AcquisitionOptionsBase(DateTime? startTime, DateTime endTime, CancellationToken cancellationToken,
            IProgress progress)
        {
            // A null start means no lower bound; otherwise the start must not be after the end.
            ContractReboot.Requires<ArgumentOutOfRangeException>(startTime == null || startTime <= endTime);

            ValidationHelper.IsUtcDateTime(startTime, nameof(startTime));
            ValidationHelper.HasNoMillisecond(startTime, nameof(startTime));
            ValidationHelper.IsUtcDateTime(endTime, nameof(endTime));
            ValidationHelper.HasNoMillisecond(endTime, nameof(endTime));
            ValidationHelper.IsNotNull(progress, nameof(progress));

            // Both bounds are stored in one interval, and EndTime reads its non-null end.
            this.intervalTime = new IntervalTime(startTime, endTime);
            this.cancellationToken = cancellationToken;
            this.progress = progress;
        }

        /// <summary>
        /// Gets the acquisition start time.
        /// </summary>
        public DateTime? StartTime => this.intervalTime.Start;

        /// <summary>
        /// Gets the acquisition end time.
        /// </summary>
        public DateTime EndTime => this.intervalTime.End!.Value;

        /// <summary>
        /// Gets the cancellation token.
        /// </summary>
        public CancellationToken CancellationToken => this.cancellationToken;

        /// <summary>
        /// Gets the progress.
        /// </summary>
        public IProgress Progress => this.progress;

        internal IntervalTime IntervalTime => this.intervalTime;
    }
}
