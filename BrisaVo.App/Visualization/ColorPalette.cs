/*
 * Base for palettes that map a pressure value to an ARGB colour through a precomputed lookup
 * table. setRange validates the range and derives an integer scale and the scaled bounds. It then
 * calls the subclass's init, which fills that subclass's table, and each getArgbColor indexes the
 * table with the value times Scale. The 11-entry colors array is the shared set of base colours;
 * at construction it can be replaced by a palette type named in the application configuration.
 * MinValue, MaxValue and the deserializing constructor all go through setRange, so each range
 * change made through them rebuilds the table.
 */
using System;
using System.Linq;
using System.Configuration;
using System.ComponentModel;
using System.Reflection;
using System.Drawing;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Models;
using BrisaVo.App.Settings;

namespace BrisaVo.App.Visualization
{
    [TypeConverter(typeof(ColorPaletteConverter))]
    [Description("Expand to see the color palette used options.")]
    [SerializationGuid("F7B76FB9-7327-4f70-B6D9-9927E6BBA041")]
    [SerializationVersion(1)]
    public abstract class ColorPalette : IMxSerializable
    {
        /// <summary>
        /// For ranges up to MAX_SCALED, values are multiplied by this factor before indexing, which
        /// gives a resolution of 0.01.
        /// </summary>
        protected const ushort SCALE_FACTOR = 100;
        protected const ushort MAX_SCALED = 100;

        /// <summary>
        /// Upper cap on the maximum; setRange clamps larger values to it, which bounds the size of
        /// the lookup tables.
        /// </summary>
        protected const int MAX_SMAX = 100000;

        /// <summary>
        /// Scaled bounds: the indices of the first and last table entries that subclasses fill.
        /// </summary>
        protected int _sMaxValue = MAX_SCALED;
        protected int _sMinValue = 0;

        /// <summary>
        /// This should not be used, the getArgbColor should be used instead,
        /// although it is faster
        /// </summary>
        public int[] colors;

        protected double _maxValue = MAX_SCALED;
        protected double _minValue = 0.0;
        /// <summary>
        /// Either 1 or SCALE_FACTOR, as chosen by setRange; it stays 0 until setRange runs.
        /// </summary>
        protected ushort Scale;

        protected ColorPalette()
        {
            colors = new int[] {-1, //0, white 
                -1, //1, white 
                -8076289,
                -16743681,
                -16735612,
                -16727296,
                -8068352,
                -256,
                -15616,
                -32256,
                -65536
            };
            // The setting has the form "TypeFullName;AssemblyName", and only assemblies already
            // loaded are searched. If the assembly or type is not found, or the instance is not an
            // IColorPalette, the default colours stay.
            string paletteSetting = ConfigurationManager.AppSettings["colorpalette"];
            if (!string.IsNullOrWhiteSpace(paletteSetting))
            {
                var parts = paletteSetting.Split(';');
                if (parts.Length == 2)
                {
                    string type = parts[0];
                    string assemblyName = parts[1];
                    // The appended comma makes the name match only the simple-name part of
                    // FullName, so "Foo" does not match "FooBar".
                    var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName.StartsWith(assemblyName + ","));
                    var paletteType = assembly?.GetTypes().FirstOrDefault(t => t.FullName.Equals(type));
                    if (paletteType != null)
                    {
                        var palette = Activator.CreateInstance(paletteType) as IColorPalette;
                        if (palette != null)
                        {
                            this.colors = palette.Colors;
                        }
                    }
                }
            }
        }

        [DisplayName("Min Value")]
        [Description("Minimal value of the pressure to color")]
        [TypeConverter(typeof(PropertyClassConverterDouble))]
        public virtual double MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                // Values outside [0, MaxValue) are ignored without error.
                if (value >= 0 && value < MaxValue)
                {
                    _minValue = value;
                    setRange(this._minValue, this._maxValue);
                }
            }
        }

        [DisplayName("Max Value")]
        [Description("Maximal value of the pressure to color")]
        [TypeConverter(typeof(PropertyClassConverterDouble))]        
        public virtual double MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                // A value not above MinValue is ignored, and setRange then caps anything above
                // MAX_SMAX.
                if (value > MinValue)
                {
                    _maxValue = value;
                    setRange(this._minValue, this._maxValue);
                }
            }
        }

        protected ColorPalette(MxSerializationInfo info) : this()
        {
            var minV = info.GetDouble("minValue");
            var maxV = info.GetDouble("maxValue");

            // Forces a range of at least 1, so that setRange does not reject a stored minimum
            // equal to or above the maximum. A negative or NaN stored minimum still throws.
            maxV = Math.Max(maxV, minV + 1);
            setRange(minV, maxV);
        }

        public void setRange(double minValue, double maxValue)
        {
            if (double.IsNaN(minValue) || double.IsInfinity(minValue) ||
                double.IsNaN(maxValue) || double.IsInfinity(maxValue) ||
                minValue < 0.0 || minValue >= maxValue)
            {
                throw new ArgumentException("Bad palette range arguments");
            }
            if(maxValue > MAX_SMAX)
            {
                maxValue = MAX_SMAX;
            }
            this._minValue = minValue;
            this._maxValue = maxValue;

            // Example: range 0–50 gives Scale 100, _sMaxValue 5000 and _sMinValue 0, so the value
            // 12.34 later indexes entry 1234. Range 0–500 gives Scale 1 and _sMaxValue 500.
            Scale = maxValue > MAX_SCALED ? (ushort) 1 : SCALE_FACTOR;
            _sMaxValue = Math.Max((int) (maxValue * Scale), 1);
            // The minimum is scaled the same way as the maximum; Math.Max above keeps _sMaxValue
            // at least 1.
            _sMinValue = maxValue > MAX_SCALED ? (int) minValue : (ushort) (minValue * SCALE_FACTOR);

            // Subclasses rebuild their tables here, so the range fields must already be set.
            init();
        }

        public abstract int getArgbColor(double val);
        public abstract ColorPalette GetCopy();
        public abstract ColorPalette GetCopy(double scale);

        public virtual Color getAuxiliaryColor()
        {
            return Color.Brown;
        }

        protected abstract void init();

        /// <summary>
        /// Only the range is written; subclasses append their own keys after calling this.
        /// </summary>
        public virtual void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("minValue", MinValue);
            info.AddValue("maxValue", MaxValue);
        }
    }
}
