/*
 * Reads display settings and calibration from a device's SettingsPack. The active range and
 * palette each pick the calibrated or raw variant by the ShowCalibrated flag. The calibration
 * component is built from a copy of the device's calibration frames.
 */
using BrisaVo.App.Calibration;
using BrisaVo.App.Devices;
using BrisaVo.App.Settings;
using BrisaVo.App.Visualization;
using BrisaVo.SDK.Devices;

namespace BrisaVo.App.Extensions
{
    public static class DeviceExtension
    {
        /// <summary>
        /// Returns null for devices that are not IMexDevice or that have no settings pack, so
        /// callers must check the result.
        /// </summary>
        public static SessionPlayerSettings GetPlayerSettings(this IDevice device)
        {
            return (device as IMexDevice)?.SettingsPack?.PlayerSettings;
        }

        public static ThresholdRange GetActiveRange(this IMexDevice device)
        {
            // Requires a non-null SettingsPack and PlayerSettings; ShowCalibrated chooses RangeCal
            // over RangeRaw.
            return GetPlayerSettings(device).ShowCalibrated ?
                device.SettingsPack.PlayerSettings.RangeCal :
                device.SettingsPack.PlayerSettings.RangeRaw;
        }

        public static ColorPalette GetActivePalette(this IMexDevice device)
        {
            return GetPlayerSettings(device).ShowCalibrated ?
                device.SettingsPack.PlayerSettings.PaletteCal :
                device.SettingsPack.PlayerSettings.PaletteRaw;
        }

        public static ICalibrationComponent GetCalibrationComponent(this IMexDevice device)
        {
            return CalibrationComponentFactory.Create(device);
        }
    }
}
