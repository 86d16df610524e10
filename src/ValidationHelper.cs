using System;
using System.Collections.Generic;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Argument checks.
    /// </summary>
    public static class ValidationHelper
    {
        /// <summary>
        /// Throws an <see cref="ArgumentNullException"/> when <paramref name="value"/> is null.
        /// </summary>
        public static void IsNotNull<T>(T value, string name = null)
        {
            if (value is null)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        /// Throws an <see cref="ArgumentException"/> when <paramref name="value"/> is null, empty or white space.
        /// </summary>
        public static void IsNotNullOrWhiteSpace(string value, string name = null)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException(null, name);
            }
        }

        /// <summary>
        /// Throws an <see cref="ArgumentException"/> when <paramref name="value"/> is not expressed in UTC.
        /// </summary>
        public static void IsUtcDateTime(DateTime value, string name = null) => IsUtcDateTime((DateTime?)value, name);

        /// <summary>
        /// Throws an <see cref="ArgumentException"/> when <paramref name="value"/> is set and not expressed in UTC.
        /// </summary>
        public static void IsUtcDateTime(DateTime? value, string name = null)
        {
            if (value.HasValue && value.Value.Kind != DateTimeKind.Utc)
            {
                throw new ArgumentException(null, name);
            }
        }

        /// <summary>
        /// Throws an <see cref="ArgumentException"/> when <paramref name="value"/> has a fraction of a second.
        /// </summary>
        public static void HasNoMillisecond(DateTime value, string name = null) => HasNoMillisecond((TimeSpan?)new TimeSpan(value.Ticks), name);

        /// <summary>
        /// Throws an <see cref="ArgumentException"/> when <paramref name="value"/> is set and has a fraction of a second.
        /// </summary>
        public static void HasNoMillisecond(DateTime? value, string name = null) => HasNoMillisecond(value.HasValue ? new TimeSpan(value.Value.Ticks) : null, name);

        /// <summary>
        /// Throws an <see cref="ArgumentException"/> when <paramref name="value"/> is set and has a fraction of a second.
        /// </summary>
        public static void HasNoMillisecond(TimeSpan? value, string name = null)
        {
            if (value.HasValue && value.Value.Ticks % TimeSpan.TicksPerSecond != 0)
            {
                throw new ArgumentException(null, name);
            }
        }

        /// <summary>
        /// Throws an <see cref="ArgumentOutOfRangeException"/> unless <paramref name="value"/> is greater than <paramref name="other"/>.
        /// </summary>
        public static void IsGreaterThan<T>(T value, T other, string name = null)
            where T : IComparable<T>
        {
            if (value.CompareTo(other) <= 0)
            {
                throw new ArgumentOutOfRangeException(name);
            }
        }

        /// <summary>
        /// Throws an <see cref="ArgumentOutOfRangeException"/> unless <paramref name="value"/> is greater than or equal to <paramref name="other"/>.
        /// </summary>
        public static void IsGreaterOrEqualThan<T>(T value, T other, string name = null)
            where T : IComparable<T>
        {
            if (value.CompareTo(other) < 0)
            {
                throw new ArgumentOutOfRangeException(name);
            }
        }

        /// <summary>
        /// Throws an <see cref="ArgumentOutOfRangeException"/> unless <paramref name="value"/> is less than or equal to <paramref name="other"/>.
        /// </summary>
        public static void IsLessOrEqualThan<T>(T value, T other, string name = null)
            where T : IComparable<T>
        {
            if (value.CompareTo(other) > 0)
            {
                throw new ArgumentOutOfRangeException(name);
            }
        }

        /// <summary>
        /// Throws an <see cref="ArgumentException"/> when an item of <paramref name="items"/> is null. A null sequence passes.
        /// </summary>
        public static void AllItemsAreNotNull<T>(IEnumerable<T> items, string name = null)
        {
            if (items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                if (item is null)
                {
                    throw new ArgumentException(null, name);
                }
            }
        }

        /// <summary>
        /// Throws an <see cref="ArgumentOutOfRangeException"/> when <paramref name="value"/> is not a defined member of its enumeration.
        /// </summary>
        public static void IsDefined<TEnum>(TEnum value, string name = null)
            where TEnum : struct, Enum
        {
            if (!Enum.IsDefined(value))
            {
                throw new ArgumentOutOfRangeException(name);
            }
        }
    }
}
