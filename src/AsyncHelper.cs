using System;
using System.Threading.Tasks;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Runs asynchronous work from synchronous code.
    /// </summary>
    public static class AsyncHelper
    {
        /// <summary>
        /// Runs <paramref name="function"/> and waits for its result; an exception of the task comes out as it is.
        /// </summary>
        public static T RunSynchronously<T>(Func<Task<T>> function) => Task.Run(function).GetAwaiter().GetResult();

        /// <summary>
        /// Runs <paramref name="function"/> and waits for it to end; an exception of the task comes out as it is.
        /// </summary>
        public static void RunSynchronously(Func<Task> function) => Task.Run(function).GetAwaiter().GetResult();
    }
}
