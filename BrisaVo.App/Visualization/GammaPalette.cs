/*
 * Palette that bends values by a gamma curve before picking a colour. init walks every scaled
 * index between the bounds set by setRange and raises its position in the range to the power
 * gamma. It then stores either the nearest base colour or, when Smooth is on, a per-channel blend
 * of the two neighbouring base colours. getArgbColor only reads that table. Changing Gamma or
 * Smooth rebuilds the table, and copies and serialization carry both settings along with the
 * range.
 */
using System;
using System.ComponentModel;
using BrisaVo.SDK.Serialization;
using BrisaVo.App.Settings;

namespace BrisaVo.App.Visualization
{
    [SerializationGuid("E8B483B7-50FA-4c39-B95C-9E8AA37FB43F")]
    [SerializationVersion(1)]
    public class GammaPalette : ColorPalette
    {
        protected int[] detailedColors;

        private double gamma = 1.0;
        private bool smooth;

        public double Gamma
        {
            get { return gamma; }
            set
            {
                // Non-finite or non-positive values are ignored, so the previous gamma is kept.
                if (double.IsNaN(value) || double.IsInfinity(value) || value <= 0.0)
                    return;
                gamma = value;
                init();
            }
        }

        [TypeConverter(typeof(PropertyClassConverter))]
        public bool Smooth
        {
            get { return smooth; }
            set
            {
                smooth = value;
                init();
            }
        }

        public GammaPalette()
        {
            // setRange also builds the first table, using gamma 1.0 and no smoothing.
            setRange(0.0, 100.0);
        }

        public GammaPalette(double minValue, double maxValue, double gamma, bool smooth)
        {
            setRange(minValue, maxValue);
            this.Gamma = gamma;
            this.Smooth = smooth;
        }

        /// <summary>
        /// base(info) has already built a table with the default gamma; the two setters below
        /// rebuild it with the stored settings.
        /// </summary>
        protected GammaPalette(MxSerializationInfo info) : base(info)
        {
            this.Gamma = info.GetDouble("gamma");
            try
            {
                this.Smooth = info.GetBoolean("smooth");
            }
            catch (Exception)
            {
                this.Smooth = false;
            }
        }

        protected override void init()
        {
            detailedColors = new int[_sMaxValue + 2];
            double diff = _sMaxValue - _sMinValue;
            for (int i = _sMinValue; i <= _sMaxValue; i++)
            {
                // Example: with bounds 0–10000 and gamma 2, i = 5000 gives 0.5² · 10000 = 2500. A
                // gamma above 1 pushes colours toward the low end.
                var val = _sMinValue + Math.Pow((i - _sMinValue) / diff, this.gamma) * diff;
                detailedColors[i] = Smooth ? calcArgbColorSmooth(val) : calcArgbColor(val);
            }
            detailedColors[_sMaxValue + 1] = getAuxiliaryColor().ToArgb();
        }

        protected int calcArgbColor(double val)
        {
            // Adding 0.999 rounds any fractional position up. Continuing the example, 2500 gives
            // 10 · 0.25 = 2.5 and colour index 3, while exact whole positions keep their index.
            var idx = (colors.Length - 1 )* (val - _sMinValue) / (_sMaxValue - _sMinValue);
            return colors[(int)(idx + 0.999)];
        }

        protected int calcArgbColorSmooth(double val)
        {
            if (_sMinValue == _sMaxValue)
            {
                return 0;
            }
            // idx is the position within the range, from 0 to 1, and off is the lower of the two
            // base colours it falls between. Example: 0.25 with 11 colours gives 2.5, so off = 2
            // and the colour lies halfway between colors[2] and colors[3].
            var idx = (val - _sMinValue) / (_sMaxValue - _sMinValue);
            var off = (int)(idx * (colors.Length - 1));
            if (off == colors.Length - 1)
            {
                return colors[off];
            }

            var tickDiff = colors.Length - 1;
            // idx becomes the fraction of the way from colors[off] to colors[off+1], the two
            // colours blended below.
            idx = idx * tickDiff - off;

            // Red, green and blue are interpolated separately, and each result is truncated toward
            // the lower colour's channel value.
            var c11 = (colors[off] >> 16) & 0xFF;
            var c12 = (colors[off + 1] >> 16) & 0xFF;
            var cr = c11 + (int)(idx * (c12 - c11));

            var c21 = (colors[off] >> 8) & 0xFF;
            var c22 = (colors[off + 1] >> 8) & 0xFF;
            var cg = c21 + (int)(idx * (c22 - c21));

            var c31 = (colors[off] >> 0) & 0xFF;
            var c32 = (colors[off + 1] >> 0) & 0xFF;
            var cb = c31 + (int)(idx * (c32 - c31));

            // Alpha is forced to fully opaque whatever the base colours hold.
            return (int)(0xFF000000 | (cr << 16) | (cg << 8) | cb);
        }

        public override int getArgbColor(double val)
        {
            try
            {
                // The range test uses unscaled values, while the table is indexed by the scaled
                // value.
                if (val < _minValue)
                {
                    return detailedColors[_sMinValue];
                }
                else
                {
                    if (val > _maxValue)
                    {
                        return detailedColors[_sMaxValue];
                    }
                    else
                    {
                        return detailedColors[(int) (val*Scale)];
                    }
                }
            }
            catch (Exception)
            {
                // Any failed lookup, such as an index outside the table, yields 0 instead of
                // throwing.
                return 0;
            }
        }

        public override ColorPalette GetCopy()
        {
            return new GammaPalette(this.MinValue, this.MaxValue, this.Gamma, this.Smooth);
        }

        public override ColorPalette GetCopy(double scaleFactor)
        {
            return new GammaPalette(this.MinValue * scaleFactor, this.MaxValue * scaleFactor, this.Gamma, this.Smooth);
        }

        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);
            info.AddValue("gamma", Gamma);
            info.AddValue("smooth", this.Smooth);
        }

        public override string ToString()
        {
            // Example: range 0–100 prints "0-100", formatted in the current culture.
            return $"{MinValue}-{MaxValue}";
        }
    }
}
