/*
 * Supplies a WinForms panel, placed in the Host element, as the surface the camera draws video
 * onto, and exposes both the control and its native window handle.
 */
using System;
using System.Windows.Controls;
using Golf.VideoSdk;

namespace Golf.Views.VideoSetup
{
    public partial class VideoSetupView : UserControl, IVideoSurface
    {
        public VideoSetupView()
        {
            InitializeComponent();
            Host.Child = new System.Windows.Forms.Panel();
        }

        public System.Windows.Forms.Control GetSurfaceControl()
        {
            return Host.Child;
        }

        public IntPtr GetHandle()
        {
            return Host.Child.Handle;
        }
    }
}
