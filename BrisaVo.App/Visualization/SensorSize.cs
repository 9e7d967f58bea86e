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
                var settings = device.Settings;

                // Width and height is multiplied by this value
                var cellWidth = settings.DevicePhysSize.Width / settings.DeviceSize.Width;
                var cellHeight = settings.DevicePhysSize.Height / settings.DeviceSize.Height;
                // Taking 1 / (cellHeight / cellWidth) gives the cell width-to-height ratio cellWidth / cellHeight.
                SensorAspectMultiplier = 1 / (cellHeight / cellWidth);
            }
        }
    }
}
