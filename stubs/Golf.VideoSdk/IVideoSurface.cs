/*
 * Stand-in for the camera / video library: the surface a camera picture or a video is drawn on.
 */
using System;
using System.Windows.Forms;

namespace Golf.VideoSdk
{
    public interface IVideoSurface
    {
        Control GetSurfaceControl();

        IntPtr GetHandle();
    }
}
