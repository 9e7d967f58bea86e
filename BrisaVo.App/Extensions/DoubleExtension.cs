/*
 * Tolerance-based comparisons and conversions for floating-point values, so results of sensor
 * arithmetic can be compared without exact equality. Every comparison uses a tolerance of 1E-9
 * unless another is passed. ToUShort clamps a double into 0..65535 before converting.
 */
using System;

namespace BrisaVo.App.Extensions
{
    public static class DoubleExtension
    {
        private const double DEFAULT_PRECISE = 1E-9;
        private const double DOUBLE_TO_USHORT_MAX_VALUE = 65535d;

        public static double Round(this double value, int decimals = 0)
        {
            return Math.Round(value, decimals);
        }

        /// <summary>
        /// Strict inside the tolerance: with the default, 1.0 and 1.0000000005 are equal, while a
        /// gap of exactly 1E-9 is not.
        /// </summary>
        public static bool IsEqualTo(this double value, double compared, double acceptableDifference = DEFAULT_PRECISE)
        {
            return Math.Abs(value - compared) < acceptableDifference;
        }

        /// <summary>
        /// True only when value is below compared by more than the tolerance, so 0.9999999999 is
        /// not less than 1.0.
        /// </summary>
        public static bool IsLess(this double value, double compared, double acceptableDifference = DEFAULT_PRECISE)
        {
            return (value - compared) < -acceptableDifference;
        }

        public static bool IsEqualOrLess(this double value, double compared, double acceptableDifference = DEFAULT_PRECISE)
        {
            return (value - compared) <= acceptableDifference;
        }

        /// <summary>
        /// Accepts values down to compared minus the tolerance, so a tiny rounding shortfall still
        /// passes.
        /// </summary>
        public static bool IsEqualOrBigger(this double value, double compared, double acceptableDifference = DEFAULT_PRECISE)
        {
            return (value - compared) >= -acceptableDifference;
        }

        public static bool IsZero(this double value, double acceptableDifference = DEFAULT_PRECISE)
        {
            return Math.Abs(value) < acceptableDifference;
        }

        public static bool IsNotZero(this double value, double acceptableDifference = DEFAULT_PRECISE)
        {
            return Math.Abs(value) > acceptableDifference;
        }

        /// <summary>
        /// The float overload uses a looser default of 1E-6, since a float carries far fewer digits
        /// than a double.
        /// </summary>
        public static bool IsNotZero(this float value, float acceptableDifference = 1E-6f)
        {
            return Math.Abs(value) > acceptableDifference;
        }

        public static bool IsNotEqualTo(this double value, double compared, double acceptableDifference = DEFAULT_PRECISE)
        {
            return Math.Abs(value - compared) > acceptableDifference;
        }

        /// <summary>
        /// Inclusive at both ends and uses no tolerance; unlike the int version, it expects from
        /// not to exceed to.
        /// </summary>
        public static bool IsBetween(this double value, double from, double to)
        {
            return value >= from && value <= to;
        }

        /// <summary>
        /// Values above 65535 clamp to 65535 and negatives to 0. Convert.ToUInt16 then rounds to
        /// nearest with ties to even, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public static ushort ToUShort(this double value)
        {
            if (value > DOUBLE_TO_USHORT_MAX_VALUE)
            {
                return ushort.MaxValue;
            }

            value = value < 0d ? 0d : value;

            return Convert.ToUInt16(value);
        }
    }
}
