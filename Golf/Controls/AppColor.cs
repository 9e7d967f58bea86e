/*
 * The program's colours: the chart's curves and the masks' colours (WPF colours, made
 * Compatible() with the masks' System.Drawing colours) and the crop markers' colour as the
 * "#AARRGGBB" text that marker labels hold.
 */
using System.Windows.Media;

namespace Golf.Controls
{
    public static class AppColor
    {
        public const string CropMarker = "#FF808080";

        public static readonly Color Red = Color.FromRgb(0xE5, 0x39, 0x35);
        public static readonly Color Green = Color.FromRgb(0x43, 0xA0, 0x47);
        public static readonly Color LightBlue = Color.FromRgb(0x4F, 0xC3, 0xF7);
        public static readonly Color Blue = Color.FromRgb(0x1E, 0x88, 0xE5);
        public static readonly Color Yellow = Color.FromRgb(0xFD, 0xD8, 0x35);

        public static System.Drawing.Color Compatible(this Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
