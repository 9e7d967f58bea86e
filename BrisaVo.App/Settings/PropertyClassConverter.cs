/*
 * Shows boolean properties as "Yes" or "No" text and reads that text back into a boolean.
 */
using System;
using System.ComponentModel;

namespace BrisaVo.App.Settings
{
    public class PropertyClassConverter : BooleanConverter
    {
        public override Object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value, Type destType)
        {
            // The destination type is not checked, so every conversion gives one of these two
            // strings.
            if ((bool) value == false)
            {
                return "No";
            }
            return "Yes";
        }

        public override Object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value)
        {
            // Only the exact, case-sensitive "Yes" gives true; any other string gives false.
            return ((string) value) == "Yes";
        }
    }
}
