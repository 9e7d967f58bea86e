/*
 * Builds the session store for a new recording from the device settings. With box calibration and
 * raw recording, the store holds a processed session plus a raw session in mV. With calibration
 * alone, it holds only the processed session. Otherwise one raw session in mV serves as both Data
 * and DataRaw. Each store gets an accept action from AcceptActionFactory that routes incoming
 * frames into its sessions.
 */
using System.Drawing;
using BrisaVo.App.Devices;
using BrisaVo.App.Masks;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Devices.DataPcb;
using BrisaVo.SDK.Models;

namespace BrisaVo.App.Sessions
{
    public class SessionStoreFactory
    {
        private readonly IDataUnitsDetector _unitsDetector;
        private readonly AcceptActionFactory _acceptActionFactory;


        public SessionStoreFactory(AcceptActionFactory acceptActionFactory)
        {
            // The units of processed data are chosen by the detector from the device settings
            // rather than fixed.
            _unitsDetector = SdkServiceLocator.DataUnitsDetector();
            _acceptActionFactory = acceptActionFactory;
        }


        public ISessionStore Create(IMexDevice device, IDeviceInfo deviceInfo)
        {
            var devSettings = device.Settings;
            var sdkVersion = SdkConfig.Version;
            
            // The two calibration checks exclude each other. Every other combination, including
            // raw recording without calibration, ends in the raw-only layout.
            if (devSettings.UseBoxCalibration && devSettings.RecordRaw)
                return CalibratedAndRaw(device, deviceInfo, sdkVersion);
            
            if (devSettings.UseBoxCalibration && !devSettings.RecordRaw)
                return CalibratedOnly(device, deviceInfo, sdkVersion);
            
            return OnlyRaw(device, deviceInfo, sdkVersion);
        }


        public ISessionStore Create(Size frameSize, BrisaVoDataUnits units)
        {
            // This session has no real device: it gets an empty device of the given size, empty
            // device info and an empty SDK version. The constructor still builds the full-frame
            // mask.
            SessionData newSession = new SessionData(new DeviceEmpty(frameSize),
                DeviceInfo.Empty(), "", null, units);

            return new UniversalSessionStore(_acceptActionFactory.CreateRawOnly(newSession),
                newSession, newSession);
        }


        private ISessionStore CalibratedAndRaw(IMexDevice device, IDeviceInfo deviceInfo, string sdkVersion)
        {
            ISessionData processedData = 
                CreateProcessedData(device, deviceInfo, sdkVersion);

            // drawnMaskCollection должна быть задана, т.у. SessionData() вызывает другой конструктор, который это обеспечивает.
            SessionData rawSession = new SessionData(device, deviceInfo, sdkVersion, null, 
                BrisaVoDataUnits.mV);
            
            // The convert-to-N accept action receives both sessions. The processed data becomes
            // the store's Data and the mV session its DataRaw.
            return new UniversalSessionStore(
                _acceptActionFactory.CreateProcessAndRawConvertN(device, rawSession, processedData),
                processedData, rawSession);
        }
        

        private ISessionStore CalibratedOnly(IMexDevice device, IDeviceInfo deviceInfo, string sdkVersion)
        {
            ISessionData processedData = 
                CreateProcessedData(device, deviceInfo, sdkVersion);

            return new UniversalSessionStore(
                _acceptActionFactory.CreateProcessOnly(device, processedData),
                processedData);
        }


        private ISessionData CreateProcessedData(IMexDevice device, IDeviceInfo deviceInfo, string sdkVersion)
        {
            BrisaVoDataUnits units = _unitsDetector.Detect(device.Settings); 

            // With compression on, processed frames go into ZippedSessionData instead of a plain
            // SessionData.
            if (device.Settings.UseCompression)
                return new ZippedSessionData(device, deviceInfo, sdkVersion, null, units);
            
            return new SessionData(device, deviceInfo, sdkVersion, null, units);
        }


        private ISessionStore OnlyRaw(IMexDevice device, IDeviceInfo deviceInfo, string sdkVersion)
        {
            SessionData newSession = new SessionData(device, deviceInfo,
                sdkVersion, null, BrisaVoDataUnits.mV);

            // The same session is passed as both Data and DataRaw, so readers of either see the
            // same frames.
            return new UniversalSessionStore(_acceptActionFactory.CreateRawOnly(newSession),
                newSession, newSession);
        }
    }
}
