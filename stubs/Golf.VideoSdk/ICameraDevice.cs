/*
 * Stand-in for the camera / video library: a connected camera as the device list names it.
 */
namespace Golf.VideoSdk
{
    public interface ICameraDevice
    {
        string Name { get; }
    }
}
