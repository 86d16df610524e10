using FendaVia.Em2s.Configuration;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Constants of the library.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// The namespace of the data contracts.
        /// </summary>
        public const string Core10Namespace = StandardNamespaces.Em2SDataContractsNamespace;
    }
}
