/*
 * Formats doubles for property display with two decimals and round-trips the extremes
 * double.MaxValue and double.MinValue as the words "MAX" and "MIN". ConvertTo and ConvertFrom form
 * the TypeConverter pair, and any other text is parsed by DoubleConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace BrisaVo.SDK.Models
{
    class PropertyClassConverterDouble : DoubleConverter
    {
        public static string DoubleToString(double val)
        {
            // Two decimals and at least one integer digit, in the current culture: 3.14159 gives
            // "3.14" and 0.5 gives "0.50".
            return val.ToString("#0.00");
        }
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // destinationType and culture are not consulted; any non-double value throws.
            if (value is double == false)
            {
                throw new ArgumentException("Value must be a double.");
            }

            var theValue = (double)value;
            if (theValue == double.MaxValue)
            {
                return "MAX";
            }

            if (theValue == double.MinValue)
            {
                return "MIN";
            }

            return DoubleToString(theValue);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Matching is exact and case-sensitive, so "max" falls through to base parsing.
                switch ((string)value)
                {
                    case "MAX":
                        return double.MaxValue;
                    case "MIN":
                        return double.MinValue;
                }
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
