using System.Diagnostics;

namespace FendaVia.Em2s.Execution
{
    /// <summary>
    /// The trace of the execution application.
    /// </summary>
    public static class ExecutionApplicationTrace
    {
        /// <summary>
        /// Gets the trace source, off until the program switches it on.
        /// </summary>
        public static TraceSource Source { get; } = new TraceSource("FendaVia.Em2s.Execution", SourceLevels.Off);
    }
}
