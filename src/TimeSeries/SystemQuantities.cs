/*
 * Defines an enumeration of system quantities with a single member, None.
 */
namespace FendaVia.Em2s.TimeSeries
{
    public enum SystemQuantities
    {
        /// <summary>
        /// None takes the value zero, as the first and only member.
        /// </summary>
        None
    }
}
