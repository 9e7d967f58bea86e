/*
 * IsWithinRange tests a comparable value against inclusive bounds, so 5 is within 1 to 5.
 */
using System;

namespace BrisaVo.Graph.Extensions
{
    public static class NumberExtensions
    {
        public static bool IsWithinRange<T>(this T number, T rangeStart, T rangeEnd)
            where T: IComparable<T>
        {
            return number.CompareTo(rangeStart) >= 0 && number.CompareTo(rangeEnd) <= 0;
        }

    }
}
