// Stands in for the board maker's SDK: what a device is, its settings, its information and where
// it was found.
using System;
using System.Drawing;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Devices
{
    public enum AcquisitionDeviceState
    {
        Disconnected = 0,
        Connected,
        Acquiring,
        Error
    }

    public interface IDevice : IMxSerializable, IDisposable
    {
        AcquisitionDeviceState DeviceState { get; }
        /// <summary>The last error the device met, kept rather than thrown.</summary>
        Exception LastError { get; }
        DeviceSettings Settings { get; set; }
        string FileName { get; set; }
        IDeviceInfo GetDeviceInfo();
        /// <summary>The frames acquired since the last call.</summary>
        IDataFrame[] GetAll();
        /// <summary>The last frame read.</summary>
        IDataFrame getLast();
        /// <summary>Reads the next frame now.</summary>
        IDataFrame ReadOne();
        void Connect();
        /// <summary>Starts acquiring; 0 when it started.</summary>
        int start();
        int Start();
        void Stop();
        void Disconnect();
        string GetSerialNumber();
        string GetFirmwareVersion();
    }

    public class DeviceSettings
    {
        /// <summary>Cells of the whole sensor.</summary>
        public Size DeviceSize { get; set; }
        /// <summary>Cells of a frame.</summary>
        public Size FrameSize { get; set; }
        /// <summary>Physical size of the whole sensor (inches).</summary>
        public RealSize DevicePhysSize { get; set; } = new RealSize(0, 0);

        /// <summary>Physical size of a frame: the cells of a frame at the sensor's cell size.</summary>
        public RealSize FramePhysSize => DeviceSize.Width == 0 || DeviceSize.Height == 0
            ? new RealSize(0, 0)
            : new RealSize(DevicePhysSize.Width * FrameSize.Width / DeviceSize.Width,
                DevicePhysSize.Height * FrameSize.Height / DeviceSize.Height);

        public ISensorCalibration Cal { get; set; }
        public bool UseBoxCalibration { get; set; }
        public bool UseSensorCalibration { get; set; }
        public bool RecordRaw { get; set; }
        public bool UseCompression { get; set; }
        public bool UseArea { get; set; }
    }

    /// <summary>Settings of a device on a port.</summary>
    public class MexSettings : DeviceSettings
    {
        public string Port { get; set; }
    }

    public class SerialNumber
    {
        public static readonly SerialNumber Empty = new SerialNumber("");

        public SerialNumber(string code)
        {
            Code = code ?? "";
        }

        public string Code { get; }

        public override string ToString() => Code;

        public override bool Equals(object obj) => obj is SerialNumber other && other.Code == Code;

        public override int GetHashCode() => Code.GetHashCode();

        public static bool operator ==(SerialNumber a, SerialNumber b) => Equals(a, b);

        public static bool operator !=(SerialNumber a, SerialNumber b) => !Equals(a, b);
    }

    /// <summary>A device found on a port.</summary>
    public class DeviceLocation
    {
        public DeviceLocation(SerialNumber serialNumber, string port, int productId)
        {
            SerialNumber = serialNumber;
            Port = port;
            ProductId = productId;
        }

        public SerialNumber SerialNumber { get; }
        public string Port { get; }
        public int ProductId { get; }
    }
}

namespace BrisaVo.SDK.Devices.DataPcb
{
    public class DeviceInfo : IDeviceInfo
    {
        /// <summary>vendorId: the board maker's USB vendor id; the stand-in has no use for it.</summary>
        public DeviceInfo(string serialNumber, string firmwareVersion, int productId, int vendorId)
        {
            SerialNumber = serialNumber ?? "";
            FirmwareVersion = firmwareVersion ?? "";
            ProductId = productId;
        }

        /// <summary>A new information with no serial number, firmware or product.</summary>
        public static DeviceInfo Empty() => new DeviceInfo("", "", 0, 0);

        public string SerialNumber { get; }
        public string FirmwareVersion { get; }
        public int ProductId { get; set; }
    }
}
