// Stands in for the board maker's SDK: the service interfaces that SdkServiceLocator hands out.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Api
{
    public interface IDeviceInfo
    {
        string SerialNumber { get; }
        string FirmwareVersion { get; }
        int ProductId { get; set; }
    }

    /// <summary>Changes a frame in place (thresholds, units).</summary>
    public interface IFrameProcessor
    {
        void Process(IDataFrame frame);
    }

    public interface IFrameProcessorFactory
    {
        /// <summary>A processor for frames of a device with these settings, keeping values from lower to upper.</summary>
        IFrameProcessor Create(DeviceSettings settings, double lower, double upper);
    }

    /// <summary>Tells the units of processed frames of a device with these settings.</summary>
    public interface IDataUnitsDetector
    {
        BrisaVoDataUnits Detect(DeviceSettings settings);
    }

    public interface ICsvParser
    {
    }

    /// <summary>Writes and reads IMxSerializable object graphs.</summary>
    public interface IBinarySerializer
    {
        void Serialize(Stream stream, object graph);
        object Deserialize(Stream stream);
    }

    public interface IDevicePortFinder
    {
        /// <summary>The devices connected now.</summary>
        IEnumerable<DeviceLocation> Find();
    }

    public interface IDevicePortFinderFactory
    {
        IDevicePortFinder Create(bool scanAllPorts);
    }

    public interface IFrameOffsetter
    {
        /// <summary>The part of the frame of the given size that starts at offset.</summary>
        IDataFrame ApplyOffsetAndCut(IDataFrame frame, Point offset, Size size);
    }

    public interface IDeviceFactory
    {
        /// <summary>Rebuilds a device from the values it wrote.</summary>
        IDevice Create(MxSerializationInfo info);
        /// <summary>A separate copy of a device.</summary>
        IDevice Create(IDevice device);
    }

    public interface ISensorCalibrationFactory
    {
        ISensorCalibration Create(IList<ICalibrationFrame> frames);
    }

    /// <summary>A device file (.mxd): a serialized device.</summary>
    public class MxdFileSource
    {
        public MxdFileSource(string path)
        {
            Path = path;
        }

        public string Path { get; }
        public string Name => System.IO.Path.GetFileNameWithoutExtension(Path);

        public override string ToString() => Path;
    }

    public interface IMxdFileLoader
    {
        /// <summary>The .mxd files of a folder.</summary>
        List<MxdFileSource> GetList(string folder);
        T Load<T>(MxdFileSource source);
    }
}
