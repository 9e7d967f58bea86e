/*
 * Hosts a Windows Forms panel inside a WPF control, and hands out that panel and its native window
 * handle for the camera and video player to draw into.
 */
using System.Windows.Controls;
using System.Windows.Forms;
using Golf.VideoSdk;


namespace Golf.Player.Video
{
    public partial class VideoSurface : System.Windows.Controls.UserControl, IVideoSurface
    {
        public VideoSurface()
        {
            InitializeComponent();
            Host.Child = new System.Windows.Forms.Panel();
        }
        public System.Windows.Forms.Control GetSurfaceControl()
        {
            return Host.Child;
        }

        public System.IntPtr GetHandle()
        {
            return Host.Child.Handle;            
        }
    }
}
