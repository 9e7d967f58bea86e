/*
 * Pairs an SDK device with the application's SettingsPack. Device state, settings, file name,
 * acquisition and connection calls are forwarded to the wrapped device, while the pack holds
 * player settings on top. Serialization writes the wrapped device's data and then the pack under
 * "settingsPack", and the protected constructor rebuilds both from that same info through the SDK
 * device factory. Cloning recreates the device through the factory and pairs it with a clone of
 * the pack.
 */
using System;
using BrisaVo.App.Settings;
using BrisaVo.SDK;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.App.Devices
{
    [SerializationGuid("34C612B6-D5FF-41b8-8CE6-33B2AE8913D7", "804A7988-F26A-4790-8873-356C01E8AEC2")]
    [SerializationVersion(1)]
    public class BrisaVoReader: IMexDevice
    {
        /// <summary>
        /// The wrapped SDK device; every member except SettingsPack reads or writes through it.
        /// </summary>
        private readonly IDevice _device;

        public SettingsPack SettingsPack
        {
            get;
            set;
        }

        public AcquisitionDeviceState DeviceState => _device.DeviceState;

        public Exception LastError => _device.LastError;

        public DeviceSettings Settings
        {
            get => _device.Settings;
            set => _device.Settings = value;
        }

        public string FileName
        {
            get => _device.FileName;
            set => _device.FileName = value;
        }

        /// <summary>
        /// Must read the same info that GetObjectData wrote. The factory rebuilds the device from
        /// its entries, and then the pack is read back.
        /// </summary>
        protected BrisaVoReader(MxSerializationInfo info)
        {
            var factory = SdkServiceLocator.DeviceFactory();
            _device = factory.Create(info);

            SettingsPack = (SettingsPack) info.GetValue("settingsPack");
        }
        
        protected BrisaVoReader(
            IDevice device,
            SettingsPack pack
        )
        {
            _device = device;
            SettingsPack = pack;
        }

        public IMexDevice Clone()
        {
            var device = SdkServiceLocator.DeviceFactory().Create(_device);
            var pack = SettingsPack.Clone();
            return new BrisaVoReader(device, pack);
        }

        public IDeviceInfo GetDeviceInfo()
        {
            return _device?.GetDeviceInfo();
        }

        /// <summary>
        /// Port exists only on MexSettings. With other settings the getter returns null and the
        /// setter does nothing.
        /// </summary>
        public string Port
        {
            get => (_device.Settings as MexSettings)?.Port;
            set
            {
                if (_device.Settings is MexSettings settings)
                {
                    settings.Port = value;
                }
            }
        }

        public IDataFrame[] GetAll()
        {
            return _device.GetAll();
        }

        public IDataFrame getLast()
        {
            return _device.getLast();
        }

        public IDataFrame ReadOne()
        {
            return _device.ReadOne();
        }

        public void Connect()
        {
            _device.Connect();
        }

        /// <summary>
        /// Start and start both forward to the device's start and return its result.
        /// </summary>
        public int Start()
        {
            return start();
        }

        public int start()
        {
            return _device.start();
        }

        public void Stop()
        {
            _device.Stop();
        }

        public void Disconnect()
        {
            _device.Disconnect();
        }

        public string GetSerialNumber()
        {
            return _device.GetSerialNumber();
        }

        public string GetFirmwareVersion()
        {
            return _device.GetFirmwareVersion();
        }

        /// <summary>
        /// Device data goes first and the pack second, matching what the deserializing constructor
        /// reads.
        /// </summary>
        public void GetObjectData(MxSerializationInfo info)
        {
            _device.GetObjectData(info);
            info.AddValue("settingsPack", SettingsPack);
        }

        /// <summary>
        /// Null-conditional, so disposing does nothing when no device is held.
        /// </summary>
        public void Dispose()
        {
            _device?.Dispose();
        }
    }
}
