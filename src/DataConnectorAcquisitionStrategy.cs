namespace FendaVia.Em2s
{
    /// <summary>
    /// Represents the strategy used to acquire data by a data connector.
    /// </summary>
    public enum DataConnectorAcquisitionStrategy
    {
        /// <summary>
        /// Absolute acquisition strategy.
        /// </summary>
        Absolute = 0,
        /// <summary>
        /// Relative acquisition strategy.
        /// </summary>
        Relative = 1
    }
}
