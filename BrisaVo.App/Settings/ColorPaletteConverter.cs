/*
 * Lets a property grid show a ColorPalette as an expandable entry with empty collapsed text,
 * passing every other conversion to ExpandableObjectConverter.
 */
using System;
using System.ComponentModel;
using BrisaVo.App.Visualization;

namespace BrisaVo.App.Settings
{
    public class ColorPaletteConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return (destinationType == typeof(ColorPalette)) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
             object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // A ColorPalette converted to a string gives an empty string, so only the
                // expandable child properties show; other values and target types use the base
                // conversion.
                if (value is ColorPalette)
                {
                    return "";
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
