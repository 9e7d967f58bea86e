/*
 * Replaces the contents of an existing session store with a new one built from its stored frames
 * under the device's current settings. Rebuild takes device info and masks from Data, or from
 * DataRaw when Data is null. BuildNew then picks the layout using the same three settings cases as
 * store creation, and the result is handed to AcceptStore of the original store. Processed data is
 * rebuilt by cloning each raw frame, running a frame processor built from the device's active
 * threshold range, and converting to N when raw recording is on. Stores with no raw session keep
 * their processed data as it is.
 */
using System.Diagnostics;
using BrisaVo.App.Devices;
using BrisaVo.App.Extensions;
using BrisaVo.App.Masks;
using BrisaVo.App.Settings;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;

namespace BrisaVo.App.Sessions
{
    /// <summary>
    /// Перестраивает хранилище сессии заново по сырым данным.
    /// </summary>
    /// <remarks>
    /// Храненилище перестраивается в соответствии с текущими настройками:
    /// - необходимость mask вырезки пикселей из активного диапазона в настройках калибровоки
    /// - использование сырых данных
    /// Хранилище калибровочной сессии не перестраивается.
    /// </remarks>
    public class SessionStoreRebuilder
    {
        private readonly IFrameProcessorFactory _frameProcessorFactory;
        private readonly IDataUnitsDetector _unitsDetector;
        private readonly AcceptActionFactory _acceptActionFactory;


        public SessionStoreRebuilder(AcceptActionFactory acceptActionFactory)
        {
            _frameProcessorFactory = SdkServiceLocator.FrameProcessorFactory();
            _unitsDetector = SdkServiceLocator.DataUnitsDetector();
            _acceptActionFactory = acceptActionFactory;
        }
        

        /// <summary>
        /// Перестраивает хранилище текущей сессии устройства.
        /// </summary>
        /// <remarks>Хранилище перестраивается по сырым данным.</remarks>
        public void Rebuild(IMexDevice device, ISessionStore store)
        {
            // Masks and device info come from the processed session when present, so masks drawn
            // there carry over into the rebuilt sessions.
            Debug.Assert(store.Data != null || store.DataRaw != null);
            ISessionData currentData = store.Data ?? store.DataRaw;

            DrawnMaskCollection selections = currentData.Selections;
            ISessionStore newStore = BuildNew(device, currentData.DeviceInfo, store, selections);
            // The caller's store object is kept and takes over the new store's sessions, so code
            // holding that store sees the rebuilt data.
            store.AcceptStore(newStore);
        }


        /// <summary>
        /// Перестраивает хранилище текущей сессии устройства.
        /// </summary>
        /// <remarks>Хранилище перестраивается по сырым данным.</remarks>
        public void Rebuild(ISessionStore store)
        {
            ISessionData data = store.Data ?? store.DataRaw;            
            // This overload uses the device stored in the session data rather than one supplied by
            // the caller.
            IMexDevice device = data.Device;
            Rebuild(device, store);
        }


        private ISessionStore BuildNew(IMexDevice device, IDeviceInfo deviceInfo, ISessionStore store,
            DrawnMaskCollection selections)
        {
            // Хранилище калибровочной сессии оставляем как есть.
            if (store.DataRaw is CalibrationSessionData)
                return store;

            DeviceSettings devSettings = device.Settings;
            
            if (devSettings.UseBoxCalibration && devSettings.RecordRaw)
                return RebuildCalibratedAndRaw(device, deviceInfo, store, selections);
                
            if (devSettings.UseBoxCalibration && !devSettings.RecordRaw)
                return RebuildCalibratedOnly(device, deviceInfo, store, selections);
            
            return RebuildOnlyRaw(device, deviceInfo, store);
        }


        private ISessionStore RebuildCalibratedAndRaw(IMexDevice device, IDeviceInfo deviceInfo, 
            ISessionStore store, DrawnMaskCollection selections)
        {
            // Without raw frames nothing can be reprocessed, so the existing processed session is
            // wrapped in a processed-only store even though raw recording is now on.
            if (store.DataRaw == null)
                return CreateProcessedOnlyStore(device, store.Data);
            
            // Raw frames are copied first, and the processed session is then derived from this new
            // raw session.
            ISessionData newRawData = RebuildRaw(device, deviceInfo, store.DataRaw);
            ISessionData newProcessedData = ReprocessData(device, deviceInfo, newRawData, selections);
            return new UniversalSessionStore(
                _acceptActionFactory.CreateProcessAndRawConvertN(device, newRawData, newProcessedData),
                newProcessedData, newRawData);
        }
        
        
        private ISessionData RebuildRaw(IMexDevice device, IDeviceInfo deviceInfo, ISessionData data)
        {
            // The new session takes the current device and device info but keeps the old version,
            // masks, units and name. Because the device constructor is used, the current loop
            // limit and the frame size check apply as frames are added.
            SessionData newSession = new SessionData(
                device, deviceInfo, data.SdkVersion, data.Selections, data.Units)
                {Name = data.Name};

            // Frames are added exactly as GetFrame returns them, without cloning.
            for (int i = 0; i < data.FramesCount; i++)
                newSession.AddFrame(data.GetFrame(i));

            return newSession;
        }


        private ISessionStore RebuildCalibratedOnly(IMexDevice device, IDeviceInfo deviceInfo, 
            ISessionStore store, DrawnMaskCollection selections)
        {
            // Вообще, ситуация, когда store.DataRaw не содержит сырых данных, а store.Data содержит обработанные
            // невозможна при достаточной безошибочности системы.
            // Но подстраховка нужна
            if (store.DataRaw == null)
                return CreateProcessedOnlyStore(device, store.Data);
            
            // Reprocessing reads the old raw session directly, because this layout keeps no new
            // raw session.
            ISessionData newProcessedData = ReprocessData(device, deviceInfo, store.DataRaw, selections);
            return CreateProcessedOnlyStore(device, newProcessedData);
        }


        private UniversalSessionStore CreateProcessedOnlyStore(IMexDevice device, ISessionData data) =>
            new UniversalSessionStore(_acceptActionFactory.CreateProcessOnly(device, data), data);


        private ISessionData ReprocessData(IMexDevice device, IDeviceInfo deviceInfo, 
            ISessionData raw, DrawnMaskCollection selections)
        {
            // The new session gets the raw session's version and name, but the masks passed in.
            ISessionData data = CreateProcessedData(
                device, deviceInfo, raw.SdkVersion, selections, raw.Name);
            IFrameProcessor frameProcessor = CreateFrameProcessor(device);
            
            for (int i = 0; i < raw.FramesCount; i++)
            {
                // Processing works on a clone of each raw frame, not on the frame read from the
                // raw session.
                IDataFrame frame = raw.GetFrame(i).Clone();
                frameProcessor.Process(frame);
                // Conversion runs after processing, on the processed values, and only in the layout
                // whose new frames the factory converts too (calibrated with raw).
                if (device.Settings.RecordRaw)
                    ConvertToN(device, frame);
                data.AddFrame(frame);
            }

            return data;
        }


        private ISessionData CreateProcessedData(IMexDevice device, IDeviceInfo deviceInfo, string sdkVersion, 
            DrawnMaskCollection selections, string sessionName)
        {
            BrisaVoDataUnits units = _unitsDetector.Detect(device.Settings); 

            // The compression choice follows the current settings, so a rebuild can switch between
            // plain and zipped storage.
            if (device.Settings.UseCompression)
                return new ZippedSessionData(device, deviceInfo, sdkVersion,
                    selections, units) {Name = sessionName};
            
            return new SessionData(device, deviceInfo, sdkVersion,
                selections, units) {Name = sessionName};
        }


        private ISessionStore RebuildOnlyRaw(IMexDevice device, IDeviceInfo deviceInfo, ISessionStore store)
        {
            // A calibrated-only store has no raw frames to rebuild from, so its processed data is
            // kept as is.
            if (store.DataRaw == null)
                return CreateProcessedOnlyStore(device, store.Data);

            ISessionData newRawData = RebuildRaw(device, deviceInfo, store.DataRaw);
            return new UniversalSessionStore(
                _acceptActionFactory.CreateRawOnly(newRawData),
                newRawData, newRawData);
        }
        
        
        private IFrameProcessor CreateFrameProcessor(IMexDevice device)
        {
            // The Lower and Upper bounds of the device's active threshold range are passed to the
            // processor factory along with the settings.
            ThresholdRange thRange = device.GetActiveRange();
            return _frameProcessorFactory.Create(device.Settings, thRange.Lower, thRange.Upper);
        }


        /// <summary>
        /// Конвертирует фрейм из мВ [см. Device.Settings.] в Н.
        /// </summary>
        /// <param name="device">Сущность, содержащая настройки, необходимые для конвертации.</param>
        /// <param name="frame">Конвертируемый фрейм.</param>
        private void ConvertToN(IMexDevice device, IDataFrame frame)
        {
            double convert;

            var settings = device.Settings;
            // With UseArea the factor is 4.44822 alone. Otherwise it is scaled by the physical
            // area over the DeviceSize area.
            if (settings.UseArea)
                convert = 4.44822;
            else
                convert = settings.DevicePhysSize.Height * settings.DevicePhysSize.Width /
                          (settings.DeviceSize.Height * settings.DeviceSize.Width) * 4.44822;

            for (int x = 0; x < frame.Width; x++)
            for (int y = 0; y < frame.Height; y++)
                frame.Set(x, y, (ushort) (frame.Get(x, y) * convert));

            // Units are switched only after every pixel has been converted.
            frame.Units = BrisaVoDataUnits.N;
        }
    }
}
