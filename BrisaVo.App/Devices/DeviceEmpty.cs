/*
 * Placeholder device that satisfies IMexDevice without hardware. It carries a settings pack and
 * device settings of a given size, yields no frames and reports empty device information. It can
 * be cloned like a real device.
 */
using System;
using System.Drawing;
using BrisaVo.App.Settings;
using BrisaVo.SDK;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Devices.DataPcb;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.App.Devices
{
    [SerializationGuid("DADD63C7-1DF5-4e21-95CA-26E3DF647478")]
    [SerializationVersion(1)]
    public partial class DeviceEmpty : IMexDevice
    {
        public SettingsPack SettingsPack { get; set; }

        /// <summary>
        /// Device size and frame size both take the given size, and the settings pack starts as a
        /// new default one.
        /// </summary>
        public DeviceEmpty(Size size)
        {
            this.SettingsPack = new SettingsPack();
            Settings = new DeviceSettings
            {
                DeviceSize = size,
                FrameSize = size
            };
            FileName = "Device Empty";
        }

        /// <summary>
        /// Reads the settings pack stored under "settingsPack".
        /// </summary>
        protected DeviceEmpty(MxSerializationInfo info)
        {
            SettingsPack = (SettingsPack) info.GetValue("settingsPack");
        }

        /// <summary>
        /// Only the frame size carries over; the copy gets a fresh default settings pack and the
        /// default file name.
        /// </summary>
        public IMexDevice Clone()
        {
            return new DeviceEmpty(Settings.FrameSize);
        }

        public void Disconnect()
        {
        }
        
        public AcquisitionDeviceState DeviceState { get; }
        public Exception LastError { get; }
        public DeviceSettings Settings { get; set; }
        public string FileName { get; set; }

        /// <summary>
        /// The serial number and firmware version are read from this empty info.
        /// </summary>
        public IDeviceInfo GetDeviceInfo()
        {
            return DeviceInfo.Empty();
        }

        public void GetObjectData(MxSerializationInfo info)
        {
        }

        public string Port { get; set; }

        public string GetSerialNumber()
        {
            return GetDeviceInfo().SerialNumber;
        }

        public string GetFirmwareVersion()
        {
            return GetDeviceInfo().FirmwareVersion;
        }

        /// <summary>
        /// Never yields a frame, so callers must handle null.
        /// </summary>
        public IDataFrame ReadOne()
        {
            return null;
        }

        /// <summary>
        /// Forwards to start and returns its result.
        /// </summary>
        public int Start()
        {
            return start();
        }
        
        public void Dispose()
        {
        }
    }
}
