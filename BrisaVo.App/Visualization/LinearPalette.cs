/*
 * Palette that maps values linearly onto the base colours. setRange fixes the scaled bounds, and
 * init fills one table entry per scaled index between them, plus the auxiliary colour after the
 * last. getArgbColor reads the entry for the value times Scale and clamps values outside the range
 * to the first or last entry.
 */
using BrisaVo.SDK.Serialization;      

namespace BrisaVo.App.Visualization
{
    [SerializationGuid("64990239-1505-45ce-84AB-48866DEA6BC1")]
    [SerializationVersion(1)]
    class LinearPalette : ColorPalette
    {
        protected int[] detailedColors;

        public LinearPalette(double minValue, double maxValue)
        {
            setRange(minValue, maxValue);
        }

        public LinearPalette() : this(0.0, 100.0)
        {
        }

        /// <summary>
        /// base(info) has already set the range and built the table; init here builds it again.
        /// </summary>
        protected LinearPalette(MxSerializationInfo info) : base(info)
        {
            init();
        }

        protected virtual int calcArgbColor(double val)
        {
            // Values above the scaled maximum use the last step.
            if (val > _sMaxValue)
            {
                val = _sMaxValue;
            }
            // Splits the range into 10 steps for indices 0 to 10. With range 0–100 (Scale 100,
            // bounds 0–10000), i = 2500 gives 2.5, which the 0.999 rounds up to colour index 3.
            double idx = 10.0 * (val - _sMinValue) / (_sMaxValue - _sMinValue);
            return colors[(int)(idx + 0.999)];
        }

        public override int getArgbColor(double val)
        {
            if (val >= _minValue)
            {
                if (val <= _maxValue)
                {
                    // Example: with range 0–100, the value 25 reads entry 2500.
                    return detailedColors[(int)(val * Scale)];
                }
                else
                {
                    return detailedColors[_sMaxValue];
                }
            }
            else
            {
                return detailedColors[_sMinValue];
            }
        }

        protected override void init()
        {
            detailedColors = new int[_sMaxValue + 2];
            for (int i = _sMinValue; i <= _sMaxValue; i++)
            {
                detailedColors[i] = calcArgbColor(i);
            }
            detailedColors[_sMaxValue + 1] = getAuxiliaryColor().ToArgb();
        }

        public override ColorPalette GetCopy()
        {
            return new LinearPalette(this.MinValue, this.MaxValue);
        }

        public override ColorPalette GetCopy(double scaleFactor)
        {
            return new LinearPalette(this.MinValue * scaleFactor, this.MaxValue * scaleFactor);
        }

    }
}
