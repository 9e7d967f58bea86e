/*
 * Shows frames in a WPF image: each System.Drawing bitmap is encoded as BMP in memory, decoded
 * into a frozen BitmapImage and assigned through the view's dispatcher, so Paint can be called off
 * the UI thread.
 */
using System.Drawing;

namespace Golf.Player._2D
{
    /// <summary>
    /// Interaction logic for Painter2DView.xaml
    /// </summary>
    public partial class Painter2DView
    {
        public Painter2DView()
        {
            InitializeComponent();
            System.Windows.Media.RenderOptions.SetBitmapScalingMode(this.image,
                System.Windows.Media.BitmapScalingMode.LowQuality);
        }

        public void Paint(Bitmap bitmap)
        {
            var source = bitmapToImageSource(bitmap);
            // Freezing lets the image created on the caller's thread be used on the UI thread.
            source.Freeze();
            this.Dispatcher.Invoke(new System.Action(() => image.Source = source));
        }

        private System.Windows.Media.Imaging.BitmapImage bitmapToImageSource(Bitmap bitmap)
        {
            using (System.IO.MemoryStream memory = new System.IO.MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                memory.Position = 0;
                System.Windows.Media.Imaging.BitmapImage bitmapimage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                // OnLoad decodes the whole image during EndInit, so it stays valid after the
                // stream is disposed.
                bitmapimage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();

                return bitmapimage;
            }
        }
    }
}
