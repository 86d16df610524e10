using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Extensions of sequences.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Copies <paramref name="source"/> into a read-only collection.
        /// </summary>
        public static ReadOnlyCollection<T> ToReadOnlyCollection<T>(this IEnumerable<T> source) => new ReadOnlyCollection<T>(source.ToList());

        /// <summary>
        /// Splits <paramref name="source"/> into chunks of at most <paramref name="size"/> items, in order.
        /// </summary>
        public static IEnumerable<T[]> Split<T>(this IEnumerable<T> source, int size) => source.Chunk(size);
    }
}
