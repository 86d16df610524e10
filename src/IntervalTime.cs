using System;

namespace FendaVia.Em2s
{
    /// <summary>
    /// An interval of time whose start or end may be unbounded (null).
    /// </summary>
    public sealed class IntervalTime
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IntervalTime"/> class.
        /// </summary>
        public IntervalTime(DateTime? start, DateTime? end)
        {
            this.Start = start;
            this.End = end;
        }

        /// <summary>
        /// Gets the start, or null when unbounded.
        /// </summary>
        public DateTime? Start { get; }

        /// <summary>
        /// Gets the end, or null when unbounded.
        /// </summary>
        public DateTime? End { get; }

        /// <summary>
        /// Gets whether <paramref name="other"/> lies wholly inside this interval.
        /// </summary>
        public bool Contains(IntervalTime other)
        {
            ValidationHelper.IsNotNull(other, nameof(other));

            return (!this.Start.HasValue || other.Start >= this.Start) && (!this.End.HasValue || other.End <= this.End);
        }
    }

    /// <summary>
    /// An interval of time with a start and an end.
    /// </summary>
    public sealed class FiniteIntervalTime
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FiniteIntervalTime"/> class.
        /// </summary>
        public FiniteIntervalTime(DateTime start, DateTime end)
        {
            this.Start = start;
            this.End = end;
        }

        /// <summary>
        /// Gets the start.
        /// </summary>
        public DateTime Start { get; }

        /// <summary>
        /// Gets the end.
        /// </summary>
        public DateTime End { get; }
    }
}
