/*
 * Palette whose colour follows the logarithm of the value. c0 and c1 fit an exponential v =
 * c0·e^(c1·L) through the points (minL, MinValue) and (maxL, MaxValue), and the table entries
 * invert that fit to get a level L, which is then mapped linearly onto the base colours. Unlike
 * the other palettes, its constructors set the range fields directly instead of through setRange
 * and fix both scaled bounds to 1. After construction the table therefore holds one computed entry
 * at index 1 and the auxiliary colour at index 2. Setting MinL or MaxL reruns init.
 */
using System;
using System.Linq;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.App.Visualization
{
    [SerializationGuid("BFA6B924-E51A-4538-ACA4-6A8D93B30A68")]
    [SerializationVersion(1)]
    class ExpPalette : ColorPalette
    {
        /// <summary>
        /// Fitted in init: c1 = ln(MaxValue/MinValue)/(maxL − minL) and c0 = MinValue/e^(c1·minL).
        /// </summary>
        private double c0;
        private double c1;

        private int[] detailedColors;
        private double minL;
        private double maxL;

        public double MinL
        {
            get
            {
                return minL;
            }
            set
            {
                // A rejected value still triggers init, which then recomputes the same table.
                if (value > 0 && value < maxL)
                {
                    minL = value;
                }
                init();
            }
        }

        public double MaxL
        {
            get
            {
                return maxL;
            }
            set
            {
                if (value > minL)
                {
                    maxL = value;
                }
                init();
            }
        }


        /// <summary>
        /// The parameters interleave levels and values: (minL, minE) and (maxL, maxE) are the two
        /// points of the exponential.
        /// </summary>
        public ExpPalette(double minL, double minE, double maxL, double maxE)
        {
            _sMaxValue = 1;
            _sMinValue = 1;
            _maxValue = maxE;
            _minValue = minE;
            this.maxL = maxL;
            this.minL = minL;
            _maxValue = maxE;
            _minValue = minE;
            init();
        }

        public ExpPalette() : this(1.0, 1.0, 100.0, 100.0)
        {
        }

        protected ExpPalette(MxSerializationInfo info)
        {
            _minValue = info.GetDouble("minValue");
            _maxValue = info.GetDouble("maxValue");
            this.minL = info.GetDouble("minL");
            this.maxL = info.GetDouble("maxL");
            _sMaxValue = 1;
            _sMinValue = 1;
            init();
        }

        protected override void init()
        {
            detailedColors = new int[_sMaxValue];

            // Example with the defaults (1, 1, 100, 100): c1 = ln 100 / 99 ≈ 0.0465 and c0 =
            // 1/e^0.0465 ≈ 0.955, so c0·e^(c1·1) = 1 and c0·e^(c1·100) = 100.
            c1 = Math.Log(MaxValue / MinValue) / (maxL - minL);
            c0 = MinValue / Math.Exp(c1 * minL);

            detailedColors = new int[_sMaxValue + 2];
            
            for (int i = _sMinValue; i <= _sMaxValue; i++)
            {
                detailedColors[i] = calcArgbColor(i);
            }

            detailedColors[_sMaxValue + 1] = getAuxiliaryColor().ToArgb();
        }

        private int calcArgbColor(int val)
        {
            // Inverts the fit and truncates the level to an integer before mapping it.
            int l = (int)(Math.Log(val / c0) / c1);

            // Splits the level range into 10 steps, matching the 11 default colours. Levels below
            // minL clamp to 0, and the Math.Min below caps the index at the last colour.
            double idx = 10.0 * (l - minL) / (maxL - minL);
            if (idx < 0)
            {
                idx = 0;
            }

            return colors[Math.Min(colors.Length - 1, (int)(idx + 0.999))];
        }

        public override int getArgbColor(double val)
        {
            if (val >= _minValue)
            {
                if (val <= _maxValue)
                {
                    // In-range values index the table by value times Scale; values outside the
                    // range take the entries at the scaled bounds.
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
        public override ColorPalette GetCopy()
        {
            return new ExpPalette(this.MinL, this._minValue, this.MaxL, this._maxValue);
        }
        public override ColorPalette GetCopy(double scaleFactor)
        {
            // Every level and value is multiplied by the factor.
            return new ExpPalette(this.MinL * scaleFactor, this._minValue * scaleFactor, this.MaxL * scaleFactor, this._maxValue * scaleFactor);
        }
        public override void GetObjectData(MxSerializationInfo info)
        {
            // Adds the level bounds after the range that the base writes.
            base.GetObjectData(info);
            info.AddValue("minL", minL);
            info.AddValue("maxL", maxL);
        }
    }
}
