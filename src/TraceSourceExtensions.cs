using System.Diagnostics;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Extensions of <see cref="TraceSource"/>.
    /// </summary>
    public static class TraceSourceExtensions
    {
        /// <summary>
        /// Writes a warning; without arguments the message is written as it is.
        /// </summary>
        public static void TraceWarning(this TraceSource traceSource, string format, params object[] args) => Trace(traceSource, TraceEventType.Warning, format, args);

        /// <summary>
        /// Writes an error; without arguments the message is written as it is.
        /// </summary>
        public static void TraceError(this TraceSource traceSource, string format, params object[] args) => Trace(traceSource, TraceEventType.Error, format, args);

        private static void Trace(TraceSource traceSource, TraceEventType eventType, string format, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                traceSource.TraceEvent(eventType, 0, format);
            }
            else
            {
                traceSource.TraceEvent(eventType, 0, format, args);
            }
        }
    }
}
