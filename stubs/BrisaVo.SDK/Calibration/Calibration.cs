// Stands in for the board maker's SDK: sensor calibration, kept as far as its callers use it (a
// list of typed calibration frames with their masks).
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Calibration
{
    public enum CalibrationFrameType
    {
        NONE = 0,
        OFFSET,
        Mask
    }

    public interface ICalibrationFrame : IDataFrame
    {
        CalibrationFrameType Type { get; }
    }

    /// <summary>A frame recorded under a known load (Psi) for calibration.</summary>
    [SerializationGuid("6A0F3B52-3C1E-4F0B-9E1A-57A2C1D0F103")]
    [SerializationVersion(1)]
    public class CalibrationFrame : Frame, ICalibrationFrame
    {
        public CalibrationFrame(IDataFrame frame, CalibrationFrameType type, double psi)
            : base(frame.Size, frame.ToArray(), frame.TimeStamp, new GainDelay { Gain = frame.Gain, Delay = frame.Delay })
        {
            Scale = frame.Scale;
            Units = frame.Units;
            Type = type;
            Psi = psi;
        }

        protected CalibrationFrame(MxSerializationInfo info) : base(info)
        {
            Type = (CalibrationFrameType) info.Get("type", 0);
            Psi = info.Get("psi", 0d);
        }

        public CalibrationFrameType Type { get; }
        public double Psi { get; }

        public override IDataFrame Clone() => new CalibrationFrame(this, Type, Psi);

        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);
            info.AddValue("type", (int) Type);
            info.AddValue("psi", Psi);
        }
    }

    public class CalibrationFrameFactory
    {
        /// <summary>An offset frame at no load: the frame as it reads with nothing on the sensor.</summary>
        public ICalibrationFrame CreateZero(IDataFrame frame) => new CalibrationFrame(frame, CalibrationFrameType.OFFSET, 0);
    }

    public interface ISensorCalibration
    {
        Size Size { get; }
        FrameMask HealMask { get; }
        FrameMask ActiveMask { get; }
        IList<ICalibrationFrame> GetCalFrames();
    }

    [SerializationGuid("6A0F3B52-3C1E-4F0B-9E1A-57A2C1D0F104")]
    [SerializationVersion(1)]
    public class SensorCalibration : ISensorCalibration, IMxSerializable
    {
        private readonly List<ICalibrationFrame> _frames;

        /// <summary>The size is the frames' size; the active mask is the first Mask frame's cells above zero.</summary>
        public SensorCalibration(IEnumerable<ICalibrationFrame> frames)
        {
            _frames = frames.ToList();
            Size = _frames.Count == 0 ? Size.Empty : _frames[0].Size;
            var mask = _frames.FirstOrDefault(f => f.Type == CalibrationFrameType.Mask);
            ActiveMask = mask == null ? null : new FrameMask(mask);
        }

        protected SensorCalibration(MxSerializationInfo info)
            : this((CalibrationFrame[]) info.GetValue("frames"))
        {
        }

        public Size Size { get; }
        /// <summary>Cells to mend from their neighbours; the stand-in knows of none.</summary>
        public FrameMask HealMask => null;
        public FrameMask ActiveMask { get; }

        public IList<ICalibrationFrame> GetCalFrames() => _frames;

        public void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("frames", _frames.Cast<CalibrationFrame>().ToArray());
        }
    }
}
