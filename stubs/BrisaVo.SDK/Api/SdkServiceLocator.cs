// Stands in for the board maker's SDK: the entry point that hands out its services, and the
// services themselves (frame processing, units, offsets, devices, device files, calibration).
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Tools;

namespace BrisaVo.SDK.Api
{
    public static class SdkServiceLocator
    {
        /// <summary>Where the SDK reports errors it keeps to itself (null until the application sets one).</summary>
        internal static ISdkLogger Logger { get; private set; }

        public static void SetLogger(ISdkLogger logger) => Logger = logger;

        public static IBinarySerializer Serializer() => new MxJsonSerializer();

        public static IDeviceFactory DeviceFactory() => new DeviceFactory();

        public static IMxdFileLoader MxdFileLoader() => new MxdFileLoader();

        public static IDevicePortFinderFactory DevicePortFinderFactory() => new DevicePortFinderFactory();

        public static IFrameProcessorFactory FrameProcessorFactory() => new FrameProcessorFactory();

        public static IDataUnitsDetector DataUnitsDetector() => new DataUnitsDetector();

        public static IFrameOffsetter FrameOffsetter() => new FrameOffsetter();

        public static ISensorCalibrationFactory SensorCalibrationFactory() => new SensorCalibrationFactory();
    }

    internal class DataUnitsDetector : IDataUnitsDetector
    {
        /// <summary>Calibrated devices give pressure; others their raw values.</summary>
        public BrisaVoDataUnits Detect(DeviceSettings settings)
        {
            return settings.UseBoxCalibration || settings.UseSensorCalibration
                ? BrisaVoDataUnits.Pressure
                : BrisaVoDataUnits.Raw;
        }
    }

    internal class FrameProcessorFactory : IFrameProcessorFactory
    {
        public IFrameProcessor Create(DeviceSettings settings, double lower, double upper)
        {
            return new ThresholdProcessor(new DataUnitsDetector().Detect(settings), lower, upper);
        }
    }

    /// <summary>
    /// Cells whose value (cell / Scale) is below lower or above upper become 0 (as ThresholdRange
    /// describes its bounds); the frame takes the device's processed units. The stand-in board's
    /// cells count as calibrated already, so no other conversion is made.
    /// </summary>
    internal class ThresholdProcessor : IFrameProcessor
    {
        private readonly BrisaVoDataUnits _units;
        private readonly double _lower;
        private readonly double _upper;

        public ThresholdProcessor(BrisaVoDataUnits units, double lower, double upper)
        {
            _units = units;
            _lower = lower;
            _upper = upper;
        }

        public void Process(IDataFrame frame)
        {
            var data = frame.GetArray();
            for (var i = 0; i < data.Length; i++)
            {
                var value = data[i] / frame.Scale;
                if (value < _lower || value > _upper)
                    data[i] = 0;
            }
            frame.Units = _units;
        }
    }

    internal class FrameOffsetter : IFrameOffsetter
    {
        /// <summary>Cells outside the source frame read 0.</summary>
        public IDataFrame ApplyOffsetAndCut(IDataFrame frame, Point offset, Size size)
        {
            var result = new Frame(size, frame.TimeStamp, frame.GainDelay) { Scale = frame.Scale, Units = frame.Units };
            for (var y = 0; y < size.Height; y++)
                for (var x = 0; x < size.Width; x++)
                {
                    int sx = x + offset.X, sy = y + offset.Y;
                    if (sx >= 0 && sy >= 0 && sx < frame.Width && sy < frame.Height)
                        result.Set(x, y, frame.Get(sx, sy));
                }
            return result;
        }
    }

    internal class SensorCalibrationFactory : ISensorCalibrationFactory
    {
        public ISensorCalibration Create(IList<ICalibrationFrame> frames) => new SensorCalibration(frames);
    }

    internal class DeviceFactory : IDeviceFactory
    {
        /// <summary>The only device kind of the stand-in is its board.</summary>
        public IDevice Create(MxSerializationInfo info) => new FramesFileBoard(info);

        /// <summary>A copy through the device's own values, so it shares no settings with the original.</summary>
        public IDevice Create(IDevice device)
        {
            var info = new MxSerializationInfo();
            device.GetObjectData(info);
            return Create(MxJsonSerializer.Copy(info));
        }
    }

    internal class MxdFileLoader : IMxdFileLoader
    {
        public List<MxdFileSource> GetList(string folder)
        {
            return Directory.GetFiles(folder, "*.mxd").OrderBy(path => path)
                .Select(path => new MxdFileSource(path)).ToList();
        }

        /// <summary>Reads the serialized device; its FileName becomes the file's name.</summary>
        public T Load<T>(MxdFileSource source)
        {
            using (var stream = File.OpenRead(source.Path))
            {
                var loaded = new MxJsonSerializer().Deserialize(stream);
                if (loaded is IDevice device)
                    device.FileName = Path.GetFileName(source.Path);
                return (T) loaded;
            }
        }
    }
}
