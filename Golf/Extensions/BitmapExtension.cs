/*
 * Images for the chart's marker buttons: a sample image recoloured to a marker label's colour
 * ("#AARRGGBB" or a colour name; each pixel keeps its alpha), and a glowing copy for hover, whose
 * colour channels are brightened by the given share (1 doubles them, up to white).
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Golf.Extensions
{
    public static class BitmapExtension
    {
        public static BitmapSource ChangeColor(this BitmapSource image, string color)
        {
            var target = color.ConvertToColor();
            return map(image, pixels =>
            {
                for (var i = 0; i < pixels.Length; i += 4)
                {
                    pixels[i] = target.B;
                    pixels[i + 1] = target.G;
                    pixels[i + 2] = target.R;
                }
            });
        }

        public static BitmapSource Glow(this BitmapSource image, float strength)
        {
            return map(image, pixels =>
            {
                for (var i = 0; i < pixels.Length; i++)
                {
                    if (i % 4 != 3)
                        pixels[i] = (byte)Math.Min(byte.MaxValue, pixels[i] * (1 + strength));
                }
            });
        }

        private static BitmapSource map(BitmapSource image, Action<byte[]> change)
        {
            var bgra = new FormatConvertedBitmap(image, PixelFormats.Bgra32, null, 0);
            var stride = bgra.PixelWidth * 4;
            var pixels = new byte[stride * bgra.PixelHeight];
            bgra.CopyPixels(pixels, stride, 0);
            change(pixels);
            var result = BitmapSource.Create(bgra.PixelWidth, bgra.PixelHeight, bgra.DpiX, bgra.DpiY, PixelFormats.Bgra32, null, pixels, stride);
            result.Freeze();
            return result;
        }
    }
}
