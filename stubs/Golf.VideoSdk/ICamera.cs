/*
 * Stand-in for the camera / video library: a camera that shows its picture on a surface.
 */
using System;

namespace Golf.VideoSdk
{
    public interface ICamera : IDisposable
    {
        void StartCapture(IVideoSurface surface, string cameraName);

        void Disconnect();
    }
}
