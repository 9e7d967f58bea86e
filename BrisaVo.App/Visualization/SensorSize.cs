/*
 * Derives one coefficient from the connected device: the physical width of a sensor cell divided
 * by its physical height, each found as physical size over cell count along that axis.
 */
namespace BrisaVo.App.Visualization
{
    /// <summary>
    /// Contains parameters of size for current sensor
    /// </summary>
    public class SensorSize
    {
        /// <summary>
        /// Coefficient to fit sensor values to wide screens.
        /// Effectively equal to (sensor Height/sensor Width) / (screen Height/screen Width).
        /// Equals to 1 if device has square sensor.
        /// </summary>
        public double SensorAspectMultiplier { get; }

        ///<inheritdoc/>
        public SensorSize(App.Devices.IMexDevice device)
        {
            // Without a device the multiplier is 1, the same value a device with equal physical
            // cell width and height gives.
            if (device == null) // No device connected, use defaults
            {
                SensorAspectMultiplier = 1;
            }
            else // Use device values
            {
                var ds = device.Settings;

                // Width and height is multiplied by this value
                var wm = ds.DevicePhysSize.Width / ds.DeviceSize.Width;
                var hm = ds.DevicePhysSize.Height / ds.DeviceSize.Height;
                // Taking 1 / (hm / wm) gives the cell width-to-height ratio wm / hm.
                SensorAspectMultiplier = 1 / (hm / wm);
            }
        }
    }
}
