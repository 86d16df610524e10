/*
 * Adds or subtracts a TimeSpan without throwing when the result falls outside the DateTime range.
 * On overflow the out value is the unchanged input and the method returns false.
 */
using System;
namespace FendaVia.Em2s
{
    internal static class DateTimeExtensions
    {
        public static bool TryAdd(this DateTime time, TimeSpan offset, out DateTime outTime)
        {
            try
            {
                // DateTime.MaxValue plus one second throws ArgumentOutOfRangeException, which is
                // caught below.
                outTime = time + offset;
                return true;
            }
            catch (ArgumentOutOfRangeException)
            {
                outTime = time;
                return false;
            }
        }
        public static bool TrySubtract(this DateTime time, TimeSpan offset, out DateTime outTime)
        {
            try
            {
                outTime = time - offset;
                return true;
            }
            catch (ArgumentOutOfRangeException)
            {
                outTime = time;
                return false;
            }
        }
    }
}
