/*
 * Stand-in for the camera / video library's USB camera; it captures nothing. The connected cameras
 * are the names that the environment variable GOLF_CAMERAS lists, separated by ';' (none when it
 * is unset). StartCapture keeps the surface and, when the name is one of those cameras, the camera
 * it shows; Disconnect forgets both.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Golf.VideoSdk
{
    public class UsbCamera : ICamera
    {
        /// <summary>
        /// The camera whose picture is shown, null while none is.
        /// </summary>
        public string CameraName { get; private set; }

        public IVideoSurface Surface { get; private set; }

        public static IList<ICameraDevice> GetDeviceList()
        {
            var names = Environment.GetEnvironmentVariable("GOLF_CAMERAS") ?? "";
            return names.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(name => (ICameraDevice)new CameraDevice(name))
                .ToList();
        }

        public void StartCapture(IVideoSurface surface, string cameraName)
        {
            Surface = surface;
            CameraName = GetDeviceList().Any(x => x.Name == cameraName) ? cameraName : null;
        }

        public void Disconnect()
        {
            Surface = null;
            CameraName = null;
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}
