/*
 * The other half of Image2D: the bitmap of the visible part of the image, made from the pixels
 * (32-bit ARGB, row by row) that the first half prepared; and the image Image2D hands the 2D
 * view, with the size of one sensor cell in it.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Golf.Player._2D
{
    public partial class Image2D
    {
        private static Bitmap PrepareBitmap(ImageVisiblePars vis)
        {
            var bitmap = new Bitmap(vis.VizSize.Width, vis.VizSize.Height, PixelFormat.Format32bppArgb);
            var bits = bitmap.LockBits(new Rectangle(Point.Empty, vis.VizSize), ImageLockMode.WriteOnly, bitmap.PixelFormat);
            Marshal.Copy(vis.Buffer, 0, bits.Scan0, vis.Buffer.Length);
            bitmap.UnlockBits(bits);
            return bitmap;
        }
    }

    public class Image2DData
    {
        public Image Bitmap { get; set; }

        public SizeF UnitDrawSize { get; set; }
    }
}
