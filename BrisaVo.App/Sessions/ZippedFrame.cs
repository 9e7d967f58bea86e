/*
 * Carries a frame's metadata together with an already compressed ushort array, and writes both
 * through MxSerialization. The public constructor copies size, gain, delay, timestamp, scale and
 * units from a source frame. The protected constructor reads them back, using defaults for missing
 * keys. GetZippedData returns the stored array itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.App.Sessions
{
    [SerializationGuid("24C03B3F-AD04-4B05-97F1-DB18AA255040")]
    [SerializationVersion(1)]
    public class ZippedFrame : IMxSerializable, IDataFrameInfo
    {
        private readonly ushort[] _data;

        public BrisaVoDataUnits Units { get; set; }
        public double Scale { get; set; }
        public DateTime TimeStamp { get; set; }
        public int Delay { get; }
        public GainDelay GainDelay { get; }
        public int Gain { get; }
        public Size Size { get; }
        /// <summary>
        /// The public constructor leaves this unset. The reading constructor fills it from
        /// zip_version, or with an empty string when that key is absent.
        /// </summary>
        public string ZipVersion { get; set; }

        private const string ZIP_VERSION_ATTR = "zip_version";

        public ZippedFrame(IDataFrame frame, ushort[] zippedData)
        {
            this.Size = frame.Size;
            this.Gain = frame.Gain;
            this.Delay = frame.Delay;
            this.GainDelay = frame.GainDelay;
            this.TimeStamp = frame.TimeStamp;
            this.Scale = frame.Scale;
            this.Units = frame.Units;
            this._data = zippedData;
        }

        protected ZippedFrame(MxSerializationInfo info)
        {
            this.Size = (Size) info.GetValue("size");
            // Missing keys fall back to defaults: an empty zip version, scale 1, units 0, and
            // delay and gain 0.
            this.ZipVersion = info.Get<string>(ZIP_VERSION_ATTR, "");
            this.Scale = info.Get<double>("scale", 1d);
            this.Units = (BrisaVoDataUnits) info.Get<int>("units", 0);
            this.Delay = info.Get<int>("delay", 0);
            this.Gain = info.Get<int>("gain", 0);
            // GainDelay is not written out. It is rebuilt here from the delay and gain just read.
            this.GainDelay =new GainDelay(){ Delay = this.Delay, Gain = this.Gain };
            this.TimeStamp = info.GetDateTime("timestamp");
            this._data = ParseData(info.GetValue("data"));
        }

        private static ushort[] ParseData(object obj)
        {
            // The data may arrive as a List<ushort> or a ushort[]. A list is turned into an array,
            // and anything else is cast.
            var list = obj as List<ushort>;
            if (list != null)
                return list.ToArray();

            return (ushort[])obj;
        }

        public ushort[] GetZippedData() => this._data;

        public void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("size", this.Size);
            info.AddValue("scale", this.Scale);
            info.AddValue("units", (int)this.Units);
            info.AddValue("timestamp", this.TimeStamp);
            info.AddValue("gain", this.Gain);
            info.AddValue("delay", this.Delay);
            info.AddValue("data", this._data);
            info.AddValue(ZIP_VERSION_ATTR, this.ZipVersion);
        }
    }
}
