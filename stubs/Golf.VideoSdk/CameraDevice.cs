/*
 * Stand-in for the camera / video library: a camera of UsbCamera's device list.
 */
namespace Golf.VideoSdk
{
    public class CameraDevice : ICameraDevice
    {
        public CameraDevice(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
