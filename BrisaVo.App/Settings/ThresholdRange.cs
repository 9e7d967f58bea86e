/*
 * Holds a lower and an upper threshold value and serializes them under the keys "threshold" and
 * "upperThreshold". It offers plain and scaled copies as well as in-place scaling. A converter
 * shows the range in property grids as expandable, with "lower, upper" as its text.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;



namespace BrisaVo.App.Settings
{
    [TypeConverter( typeof(ThresholdRangeConverter) ), Description( "Expand to see the color palette used options." )]
    [SerializationGuid("00D1A818-C469-43bc-B1F7-9022C187703C")]
	[SerializationVersion(1)]
	public class ThresholdRange : IMxSerializable
	{
		[DisplayName("Lower"), Description("All pressure data that is lower than threshold is treated as zeros"), TypeConverter(typeof(PropertyClassConverterDouble))]
		public double Lower
		{
			get;
			set;
		}

		[DisplayName("Upper"), Description("All pressure data that is greater than threshold are treated as zeros"), TypeConverter(typeof(PropertyClassConverterDouble))]
		public double Upper
		{
			get;
			set;
		}

		/// <summary>
		/// Nothing checks that lower is at most upper.
		/// </summary>
		public ThresholdRange( double lower, double upper )
		{
			Lower = lower;
			Upper = upper;
		}

		protected ThresholdRange( MxSerializationInfo info )
		{
			Lower = info.GetDouble( "threshold" );
			Upper = info.GetDouble( "upperThreshold" );
		}

		public ThresholdRange GetCopy()
		{
			return new ThresholdRange( Lower, Upper );
		}

		/// <summary>
		/// Returns a scaled copy, so a scale of 2 applied to (1, 10) gives (2, 20). ScaleBy does
		/// the same in place.
		/// </summary>
		public ThresholdRange GetCopy( double scale )
		{
			return new ThresholdRange( Lower * scale, Upper * scale );
		}

        public void ScaleBy( double scale )
        {
            Lower *= scale;
            Upper *= scale;
        }

		public void GetObjectData( MxSerializationInfo info )
		{
			info.AddValue( "threshold", Lower );
			info.AddValue( "upperThreshold", Upper );
		}
	}

    /// <summary>
    /// Lets property grids expand a ThresholdRange into its two fields and show a one-line summary.
    /// </summary>
    internal class ThresholdRangeConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
        {
            if( destinationType == typeof(ThresholdRange) )
                return true;

            return base.CanConvertTo( context, destinationType );
        }

        public override object ConvertTo
        ( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
        {
            // Formats each bound with PropertyClassConverterDouble and joins them with ", ". Other
            // conversions go to the base converter.
            if( destinationType == typeof(string) && value is ThresholdRange )
            {
                ThresholdRange range = (ThresholdRange) value;
                PropertyClassConverterDouble propertyClassConverterDouble = new PropertyClassConverterDouble();
                return ( (string) propertyClassConverterDouble.ConvertTo( range.Lower, typeof(string) ) +
                            ", " + (string) propertyClassConverterDouble.ConvertTo( range.Upper, typeof(string) ) );
            }
            return base.ConvertTo( context, culture, value, destinationType );
        }
    }
}
