using System;
using System.Threading;
using System.Threading.Tasks;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Parallel loops.
    /// </summary>
    public static class ParallelHelper
    {
        /// <summary>
        /// Gets the default parallel options, cancelled by <paramref name="cancellationToken"/>.
        /// </summary>
        public static ParallelOptions GetDefaultOptions(CancellationToken cancellationToken) => new ParallelOptions { CancellationToken = cancellationToken };

        /// <summary>
        /// Runs <paramref name="body"/> for each index from <paramref name="fromInclusive"/> to <paramref name="toExclusive"/>, in parallel.
        /// </summary>
        public static void For(int fromInclusive, int toExclusive, ParallelOptions options, Action<int> body) => Parallel.For(fromInclusive, toExclusive, options, body);
    }
}
