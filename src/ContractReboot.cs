using System;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Preconditions that hold without the Code Contracts rewriter.
    /// </summary>
    public static class ContractReboot
    {
        /// <summary>
        /// Throws a new <typeparamref name="TException"/> when <paramref name="condition"/> is false.
        /// </summary>
        /// <typeparam name="TException">Type of the exception to throw.</typeparam>
        /// <param name="condition">The condition that must hold.</param>
        public static void Requires<TException>(bool condition)
            where TException : Exception, new()
        {
            if (!condition)
            {
                throw new TException();
            }
        }
    }
}
