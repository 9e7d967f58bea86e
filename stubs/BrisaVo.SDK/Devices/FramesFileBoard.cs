// Stands in for the board maker's SDK and for the board itself: a device whose frames come from a
// plain text file that a person writes.
//
// The frames file: one frame per block of lines; each line is one row of cell values (whole
// numbers 0..65535) separated by spaces or tabs, from the top row down; blocks are separated by
// blank lines; lines starting with # are comments. Every block must have the device's frame size
// (FrameSize of its settings: as many lines as its height, as many values per line as its width).
//
// Where the file is: the device's port (MexSettings.Port) names it; with no port set, the
// environment variable BRISAVO_BOARD_FRAMES does. The port finder lists the board (serial number
// "1", port = the file's path) while BRISAVO_BOARD_FRAMES names a file that exists, so the
// program finds, connects and reads it like a board on a port.
//
// Reading: Start begins acquiring at 100 frames a second; GetAll returns the frames due since the
// last call (frame n is stamped start + n * 10 ms), going round the file again after its last
// frame. Frames are in raw units (Scale 1). ReadOne takes the next frame at once.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Devices.DataPcb;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Devices
{
    public class FramesFileBoard : IDevice
    {
        public const string FRAMES_VARIABLE = "BRISAVO_BOARD_FRAMES";
        public const string SERIAL_NUMBER = "1";
        private static readonly TimeSpan Period = TimeSpan.FromMilliseconds(10);

        private readonly DeviceInfo _info;
        private List<ushort[]> _frames = new List<ushort[]>();
        private DateTime _start;
        private long _read;
        private IDataFrame _last;

        /// <summary>Rebuilds the board from the values GetObjectData wrote.</summary>
        public FramesFileBoard(MxSerializationInfo info)
        {
            _info = new DeviceInfo(info.Get("serialNumber", ""), info.Get("firmwareVersion", ""), info.Get("productId", 0), 0);
            FileName = info.Get<string>("fileName", null);
            var deviceSize = info.Get("deviceSize", Size.Empty);
            Settings = new MexSettings
            {
                Port = info.Get<string>("port", ""),
                DeviceSize = deviceSize,
                FrameSize = info.Get("frameSize", deviceSize),
                DevicePhysSize = new RealSize(info.Get("devicePhysWidth", 0d), info.Get("devicePhysHeight", 0d)),
                UseBoxCalibration = info.Get("useBoxCalibration", false),
                UseSensorCalibration = info.Get("useSensorCalibration", false),
                RecordRaw = info.Get("recordRaw", false),
                UseCompression = info.Get("useCompression", false),
                UseArea = info.Get("useArea", false),
                Cal = info.Get<ISensorCalibration>("calibration", null)
            };
        }

        public AcquisitionDeviceState DeviceState { get; private set; }
        public Exception LastError { get; private set; }
        public DeviceSettings Settings { get; set; }
        public string FileName { get; set; }

        public IDeviceInfo GetDeviceInfo() => _info;

        public string GetSerialNumber() => _info.SerialNumber;

        public string GetFirmwareVersion() => _info.FirmwareVersion;

        /// <summary>Reads the frames file; a file that is missing or does not fit leaves the board in Error.</summary>
        public void Connect()
        {
            try
            {
                _frames = ReadFrames(FramesPath(), Settings.FrameSize);
                LastError = null;
                DeviceState = AcquisitionDeviceState.Connected;
            }
            catch (Exception e)
            {
                LastError = e is MexException ? e : new MexException(ErrorCode.DevicePort, e.Message, e);
                DeviceState = AcquisitionDeviceState.Error;
                SdkServiceLocator.Logger?.Error(LastError, "Stand-in board: connect");
            }
        }

        public int Start() => start();

        public int start()
        {
            if (DeviceState != AcquisitionDeviceState.Connected && DeviceState != AcquisitionDeviceState.Acquiring)
                return -1;
            if (DeviceState == AcquisitionDeviceState.Connected)
            {
                _start = DateTime.Now;
                _read = 0;
                DeviceState = AcquisitionDeviceState.Acquiring;
            }
            return 0;
        }

        public void Stop()
        {
            if (DeviceState == AcquisitionDeviceState.Acquiring)
                DeviceState = AcquisitionDeviceState.Connected;
        }

        public void Disconnect()
        {
            _frames = new List<ushort[]>();
            DeviceState = AcquisitionDeviceState.Disconnected;
        }

        /// <summary>The frames due since the last call; none unless acquiring.</summary>
        public IDataFrame[] GetAll()
        {
            if (DeviceState != AcquisitionDeviceState.Acquiring)
                return new IDataFrame[0];
            var due = (DateTime.Now - _start).Ticks / Period.Ticks;
            var frames = new List<IDataFrame>();
            while (_read < due)
                frames.Add(Next());
            return frames.ToArray();
        }

        public IDataFrame ReadOne()
        {
            if (DeviceState != AcquisitionDeviceState.Connected && DeviceState != AcquisitionDeviceState.Acquiring)
                throw new ImproperDeviceStateException($"The board is {DeviceState}, not connected");
            return Next();
        }

        public IDataFrame getLast() => _last;

        public void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("serialNumber", _info.SerialNumber);
            info.AddValue("firmwareVersion", _info.FirmwareVersion);
            info.AddValue("productId", _info.ProductId);
            info.AddValue("fileName", FileName);
            info.AddValue("port", (Settings as MexSettings)?.Port);
            info.AddValue("deviceSize", Settings.DeviceSize);
            info.AddValue("frameSize", Settings.FrameSize);
            info.AddValue("devicePhysWidth", Settings.DevicePhysSize.Width);
            info.AddValue("devicePhysHeight", Settings.DevicePhysSize.Height);
            info.AddValue("useBoxCalibration", Settings.UseBoxCalibration);
            info.AddValue("useSensorCalibration", Settings.UseSensorCalibration);
            info.AddValue("recordRaw", Settings.RecordRaw);
            info.AddValue("useCompression", Settings.UseCompression);
            info.AddValue("useArea", Settings.UseArea);
            if (Settings.Cal is IMxSerializable calibration)
                info.AddValue("calibration", calibration);
        }

        public void Dispose() => Disconnect();

        private IDataFrame Next()
        {
            var cells = _frames[(int) (_read % _frames.Count)];
            _last = new Frame(Settings.FrameSize, (ushort[]) cells.Clone(), _start + TimeSpan.FromTicks(Period.Ticks * _read), new GainDelay())
            {
                Units = BrisaVoDataUnits.Raw
            };
            _read++;
            return _last;
        }

        private string FramesPath()
        {
            var port = (Settings as MexSettings)?.Port;
            var path = string.IsNullOrWhiteSpace(port) ? Environment.GetEnvironmentVariable(FRAMES_VARIABLE) : port;
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
                throw new MexException(ErrorCode.DevicePort, $"No frames file for the board at '{path}' (set its port or {FRAMES_VARIABLE})");
            return path;
        }

        /// <summary>The frames of the file, each checked against the frame size.</summary>
        private static List<ushort[]> ReadFrames(string path, Size frameSize)
        {
            var frames = new List<ushort[]>();
            var rows = new List<ushort[]>();
            var lineNumber = 0;
            foreach (var line in File.ReadLines(path).Concat(new[] { "" }))
            {
                lineNumber++;
                var text = line.Trim();
                if (text.StartsWith("#"))
                    continue;
                if (text.Length > 0)
                {
                    rows.Add(text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Select(ushort.Parse).ToArray());
                    continue;
                }
                if (rows.Count == 0)
                    continue;
                if (rows.Count != frameSize.Height || rows.Any(row => row.Length != frameSize.Width))
                    throw new MexException(ErrorCode.DevicePort,
                        $"{path}: the frame ending at line {lineNumber} is not {frameSize.Height} rows of {frameSize.Width} values");
                frames.Add(rows.SelectMany(row => row).ToArray());
                rows.Clear();
            }
            if (frames.Count == 0)
                throw new MexException(ErrorCode.DevicePort, $"{path} holds no frame");
            return frames;
        }
    }

    /// <summary>Lists the stand-in board while BRISAVO_BOARD_FRAMES names a frames file that exists.</summary>
    internal class FramesFilePortFinder : IDevicePortFinder
    {
        public IEnumerable<DeviceLocation> Find()
        {
            var path = Environment.GetEnvironmentVariable(FramesFileBoard.FRAMES_VARIABLE);
            return string.IsNullOrWhiteSpace(path) || !File.Exists(path)
                ? new DeviceLocation[0]
                : new[] { new DeviceLocation(new SerialNumber(FramesFileBoard.SERIAL_NUMBER), path, 0) };
        }
    }

    internal class DevicePortFinderFactory : IDevicePortFinderFactory
    {
        /// <summary>The stand-in has one kind of port, so scanAllPorts changes nothing.</summary>
        public IDevicePortFinder Create(bool scanAllPorts) => new FramesFilePortFinder();
    }
}
