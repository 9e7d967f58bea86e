/*
 * Holds the session player's settings: noise filtering, replay timing, moving-average smoothing,
 * pressure units, palettes and threshold ranges for raw and calibrated data, record type, loop
 * size, timed period, length units and chart type. The deserializing constructor reads current
 * keys and also older ones. It falls back to defaults for keys that may be missing and turns any
 * non-gamma palette into a GammaPalette. GetObjectData writes the current keys. Setters enforce
 * ranges, and the copy constructor gives CloneSettings separate palettes and ranges.
 */
using BrisaVo.App.Visualization;
using BrisaVo.Core;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using System;
using System.Linq;

namespace BrisaVo.App.Settings
{
    [SerializationGuid("2FEF3872-EBBC-45c7-8EB6-2F94A8AF1EEB")]
    [SerializationVersion(1)]
    public class SessionPlayerSettings : AbstractSettings
    {
        private const string SHOW_CALIBRATED_ATTR = "showCalibrated";

        #region Defaults
        public bool ZeroNoiseFilter { get; set; }
        public int NoiseNeighbour { get; set; }
        public bool ShowCalibrated { get; set; }
        public int ReplayDelay { get; set; }
        public bool RealTimeReplay { get; set; }
        public bool ReplayForward { get; set; }

        private int _movingAvgLen;
        /// <summary>
        /// Zero or negative lengths are stored as 1 (0 or -5 becomes 1, 4 stays 4), so the average
        /// always covers at least one sample.
        /// </summary>
        public int MovingAverageLen
        {
            get { return _movingAvgLen; }
            set { _movingAvgLen = value <= 0 ? 1 : value; }
        }
        public BrisaVoPressureUnits PressureUnits { get; set; }

        public ColorPalette PaletteRaw { get; set; }
        public ColorPalette PaletteCal { get; set; }

        public ThresholdRange RangeCal { get; set; }
        public ThresholdRange RangeRaw { get; set; }

        public RecordType RecordType { get; set; }
        private int _loopSize;
        /// <summary>
        /// Values below 1 throw MexSerializationException; during deserialization a stored loopSize
        /// of 0 makes the whole load fail.
        /// </summary>
        public int LoopSize
        {
            get { return _loopSize; }
            set
            {
                if (value < 1)
                {
                    throw new MexSerializationException("LoopSize must be positive.");
                }
                _loopSize = value;
            }
        }

        /// <summary>
        /// The accepted range is 1 to 300 seconds: 300 is kept, while 301 and 0 throw. The backing
        /// field stays 0 only until a constructor assigns the default of 30.
        /// </summary>
        private uint _timedPeriod;
        private const uint TIMED_PERIOD_MAX = 300;
        private const uint TIMED_PERIOD_DEFAULT = 30;
        /// <summary>
        /// The amount of seconds.
        /// </summary>
        public uint TimedPeriod
        {
            get { return _timedPeriod; }
            set
            {
                if (value > TIMED_PERIOD_MAX)
                {
                    throw new MexSerializationException(
                        $"TimedPeriod must be no longer than {TIMED_PERIOD_MAX} sec");
                }
                if (value == 0)
                {
                    throw new MexSerializationException("TimedPeriod cannot be 0");
                }
                _timedPeriod = value;
            }
        }
        /// <summary>
        /// Gets or sets whether lengths are measured in inches or centimeters.
        /// Inches correspond to true.
        /// </summary>
        public bool MeasurementUnits { get; set; }

        /// <summary>
        /// Returns 1 when MeasurementUnits is true (inches) and 2.54, the number of centimeters per
        /// inch, when it is false.
        /// </summary>
        public double GetMeasurementUnitRatio()
        {
            return MeasurementUnits ? 1 : 2.54;
        }

        /// <summary>
        /// Gives the unit name that matches GetMeasurementUnitRatio for the same MeasurementUnits
        /// value.
        /// </summary>
        public string GetMeasurementUnitLabel()
        {
            return !MeasurementUnits ? "Centimeters" : "Inches";
        }

        #endregion Defaults

        // Other ==============================================================

        public ChartTypes ChartType { get; set; }


        /// <summary>
        /// LoopSize and TimedPeriod are assigned through their validating setters, and the defaults
        /// 1 and 30 pass. Both ranges start at 0 to double.MaxValue.
        /// </summary>
        public SessionPlayerSettings()
        {
            ZeroNoiseFilter = false;
            NoiseNeighbour = 2;
            ReplayDelay = 50;
            RealTimeReplay = true;
            ReplayForward = true;
            MovingAverageLen = 1;
            PressureUnits = default(BrisaVoPressureUnits);
            PaletteRaw = new GammaPalette();
            PaletteCal = new GammaPalette();
            RangeRaw = new ThresholdRange(0, double.MaxValue);
            RangeCal = new ThresholdRange(0, double.MaxValue);
            RecordType = RecordType.Dynamic;
            LoopSize = 1;
            TimedPeriod = TIMED_PERIOD_DEFAULT;
            MeasurementUnits = true;
            ChartType = ChartTypes.AveragePressure;
            ShowCalibrated = true;
        }

        protected SessionPlayerSettings(MxSerializationInfo info) : base(info)
        {
            #region Moved from base
            // Data without "zeroNoiseFilter" is read from the older "noiseFilter" key instead.
            if (info.ContainsName("zeroNoiseFilter"))
            {
                ZeroNoiseFilter = info.GetBoolean("zeroNoiseFilter");
            }
            else
            {
                ZeroNoiseFilter = info.GetBoolean("noiseFilter"); // AKA ZeroNoiseFilter
            }
            NoiseNeighbour = info.GetInt32("noiseNeighbour");
            ReplayDelay = info.GetInt32("replayDelay");
            // ReplayForward is not read here and GetObjectData does not write it, so every loaded
            // instance starts with it true.
            ReplayForward = true;
            // Data without "realTimeReplay" is read from the older "useFixedTime" key instead.
            if (info.ContainsName("realTimeReplay"))
            {
                RealTimeReplay = info.GetBoolean("realTimeReplay");
            }
            else
            {
                RealTimeReplay = info.GetBoolean("useFixedTime"); // AKA RealTimeReplay
            }
            // Goes through the setter, so a stored 0 or negative length loads as 1.
            MovingAverageLen = info.GetInt32("movingAvgLen");
            PressureUnits = (BrisaVoPressureUnits)info.GetInt32("pressureUnits");
            PaletteRaw = (ColorPalette)info.GetValue("paletteRaw");
            // A palette of any other ColorPalette type is replaced by a GammaPalette that keeps
            // its MinValue and MaxValue.
            if (!(PaletteRaw is GammaPalette))
            {
                PaletteRaw = new GammaPalette(PaletteRaw.MinValue,
                                              PaletteRaw.MaxValue,
                                              1, false);
            }
            PaletteCal = (ColorPalette)info.GetValue("paletteCal");
            if (!(PaletteCal is GammaPalette))
            {
                PaletteCal = new GammaPalette(PaletteCal.MinValue,
                                              PaletteCal.MaxValue,
                                              1, false);
            }
            // The palettes must already be loaded, because if reading "rangeCal" throws for any
            // reason, the range is rebuilt from the calibrated palette's limits.
            try
            {
                RangeCal = (ThresholdRange)info.GetValue("rangeCal");
            }
            catch (Exception)
            {
                RangeCal = new ThresholdRange(PaletteCal.MinValue, PaletteCal.MaxValue);
            }
            // The raw range falls back to the raw palette's limits in the same way.
            try
            {
                RangeRaw = (ThresholdRange)info.GetValue("rangeRaw");
            }
            catch (Exception)
            {
                RangeRaw = new ThresholdRange(PaletteRaw.MinValue, PaletteRaw.MaxValue);
            }
            // A missing "recordType" gives 0. A stored value is narrowed to a byte first, so only
            // its low 8 bits count: 258 gives 2.
            RecordType = (RecordType)(info.ContainsName("recordType") ? (byte)info.GetInt32("recordType") : 0);
            // A missing "loopSize" gives 1; a stored value below 1 throws from the setter.
            LoopSize = info.ContainsName("loopSize") ? info.GetInt32("loopSize") : 1;
            #endregion Moved from base

            // These keys use Get with a default, so data without them still loads: 30 seconds,
            // inches and calibrated display.
            TimedPeriod = info.Get<uint>("timedPeriod", TIMED_PERIOD_DEFAULT);
            MeasurementUnits = info.Get<bool>("measurementUnits", true);
            ShowCalibrated = info.Get<bool>(SHOW_CALIBRATED_ATTR, true);
            // The chart type is written as an int and read back with GetValue and a cast; a
            // missing key gives the enum's default value.
            ChartType = info.ContainsName("chartType")
                ? (ChartTypes) info.GetValue("chartType")
                : default(ChartTypes);
        }

        /// <summary>
        /// Palettes and ranges are copied with GetCopy, so changing a clone's palette or range
        /// leaves the source unchanged.
        /// </summary>
        protected SessionPlayerSettings(SessionPlayerSettings sps)
        {
            PressureUnits = sps.PressureUnits;
            MovingAverageLen = sps.MovingAverageLen;
            ZeroNoiseFilter = sps.ZeroNoiseFilter;
            NoiseNeighbour = sps.NoiseNeighbour;
            PaletteRaw = sps.PaletteRaw.GetCopy();
            PaletteCal = sps.PaletteCal.GetCopy();
            ReplayDelay = sps.ReplayDelay;
            ReplayForward = sps.ReplayForward;
            RealTimeReplay = sps.RealTimeReplay;
            RangeRaw = sps.RangeRaw.GetCopy();
            RangeCal = sps.RangeCal.GetCopy();
            RecordType = sps.RecordType;
            LoopSize = sps.LoopSize;
            TimedPeriod = sps.TimedPeriod;
            MeasurementUnits = sps.MeasurementUnits;
            ChartType = sps.ChartType;
            ShowCalibrated = sps.ShowCalibrated;
        }

        public override AbstractSettings CloneSettings()
        {
            return new SessionPlayerSettings(this);
        }

        /// <summary>
        /// The keys written here must match the ones the deserializing constructor reads. A
        /// "calibrate" entry that is always true is also added.
        /// </summary>
        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);
            info.AddValue("zeroNoiseFilter", ZeroNoiseFilter);
            info.AddValue("noiseNeighbour", NoiseNeighbour);
            info.AddValue("replayDelay", ReplayDelay);
            info.AddValue("realTimeReplay", RealTimeReplay);
            info.AddValue("movingAvgLen", MovingAverageLen);
            info.AddValue("pressureUnits", (int)PressureUnits);
            info.AddValue("paletteRaw", PaletteRaw);
            info.AddValue("paletteCal", PaletteCal);
            info.AddValue("rangeRaw", RangeRaw);
            info.AddValue("rangeCal", RangeCal);
            info.AddValue("recordType", (int)RecordType);
            info.AddValue("loopSize", LoopSize);
            info.AddValue("timedPeriod", TimedPeriod);
            info.AddValue("measurementUnits", MeasurementUnits);
            info.AddValue("chartType", (int)ChartType);
            info.AddValue(SHOW_CALIBRATED_ATTR, ShowCalibrated);

            // For compatibility with previous versions of player
            info.AddValue("calibrate", true);

            // The application version is written after all values.
            info.WriteApplicationVersion();
        }
    }
}
