/*
 * Integer range checks and a clamped conversion to ushort.
 */
using System;

namespace BrisaVo.App.Extensions
{
    public static class IntExtension
    {
        private const double INT_TO_USHORT_MAX_VALUE = 65535d;

        public static bool IsBetween(this int value, int from, int to)
        {
            // The bounds may come in either order: 5 lies between 1 and 10 and also between 10 and
            // 1, inclusive.
            return from <= to
                ? value >= from && value <= to
                : value >= to && value <= from;
        }

        public static ushort ToUShort(this int value)
        {
            // Values above 65535 return 65535 rather than reaching Convert.ToUInt16.
            if (value > INT_TO_USHORT_MAX_VALUE)
            {
                return ushort.MaxValue;
            }

            value = value < 0 ? 0 : value;

            return Convert.ToUInt16(value);
        }
    }
}
