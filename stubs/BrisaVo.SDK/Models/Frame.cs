// Stands in for the board maker's SDK: one frame of sensor cells. Cells are ushort values kept
// row-major (index y * Width + x); a cell's value in the frame's units is cell / Scale.
using System;
using System.Drawing;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Models
{
    public enum BrisaVoDataUnits
    {
        Undef = 0,
        Raw,
        mV,
        Pressure,
        Newtons,
        N = Newtons,
        mg,
        Std,
        Imperial
    }

    /// <summary>Pressure units for display; the callers only store and restore the value.</summary>
    public enum BrisaVoPressureUnits
    {
        Psi = 0
    }

    public class GainDelay
    {
        public int Gain { get; set; }
        public int Delay { get; set; }
    }

    /// <summary>What is known of a frame without its cells.</summary>
    public interface IDataFrameInfo
    {
        DateTime TimeStamp { get; }
        BrisaVoDataUnits Units { get; }
        double Scale { get; }
        int Gain { get; }
        int Delay { get; }
        GainDelay GainDelay { get; }
        Size Size { get; }
    }

    public interface IDataFrame : IDataFrameInfo
    {
        int Width { get; }
        int Height { get; }
        new BrisaVoDataUnits Units { get; set; }
        ushort Get(int x, int y);
        void Set(int x, int y, ushort value);
        /// <summary>The frame's own cells (changes write through).</summary>
        ushort[] GetArray();
        /// <summary>A copy of the cells.</summary>
        ushort[] ToArray();
        IDataFrame Clone();
    }

    [SerializationGuid("6A0F3B52-3C1E-4F0B-9E1A-57A2C1D0F101")]
    [SerializationVersion(1)]
    public class Frame : IDataFrame, IMxSerializable
    {
        private readonly ushort[] _data;

        public Frame(Size size, DateTime timeStamp, GainDelay gainDelay)
            : this(size, new ushort[size.Width * size.Height], timeStamp, gainDelay)
        {
        }

        public Frame(Size size, ushort[] data)
            : this(size, data, DateTime.Now, new GainDelay())
        {
        }

        public Frame(Size size, ushort[] data, DateTime timeStamp, GainDelay gainDelay)
        {
            if (data.Length != size.Width * size.Height)
                throw new ArgumentException($"{data.Length} cells do not fill a {size.Width}x{size.Height} frame");
            Size = size;
            _data = data;
            TimeStamp = timeStamp;
            GainDelay = gainDelay ?? new GainDelay();
            Scale = 1;
        }

        protected Frame(MxSerializationInfo info)
            : this((Size) info.GetValue("size"), (ushort[]) info.GetValue("data"),
                info.GetDateTime("timestamp"),
                new GainDelay { Gain = info.Get("gain", 0), Delay = info.Get("delay", 0) })
        {
            Scale = info.Get("scale", 1d);
            Units = (BrisaVoDataUnits) info.Get("units", 0);
        }

        public Size Size { get; }
        public int Width => Size.Width;
        public int Height => Size.Height;
        public double Scale { get; set; }
        public BrisaVoDataUnits Units { get; set; }
        public DateTime TimeStamp { get; set; }
        public GainDelay GainDelay { get; }
        public int Gain => GainDelay.Gain;
        public int Delay => GainDelay.Delay;

        public ushort Get(int x, int y) => _data[y * Width + x];

        public void Set(int x, int y, ushort value) => _data[y * Width + x] = value;

        public ushort[] GetArray() => _data;

        public ushort[] ToArray() => (ushort[]) _data.Clone();

        public virtual IDataFrame Clone()
        {
            return new Frame(Size, ToArray(), TimeStamp, new GainDelay { Gain = Gain, Delay = Delay })
            {
                Scale = Scale,
                Units = Units
            };
        }

        public virtual void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("size", Size);
            info.AddValue("data", _data);
            info.AddValue("scale", Scale);
            info.AddValue("units", (int) Units);
            info.AddValue("timestamp", TimeStamp);
            info.AddValue("gain", Gain);
            info.AddValue("delay", Delay);
        }
    }
}
