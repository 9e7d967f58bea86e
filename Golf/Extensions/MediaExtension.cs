/*
 * Colours and times as the panels show them: "#AARRGGBB" (or a colour name) as a WPF colour or
 * brush, a mask's colour as a brush, and seconds of a session as "m:ss.ff" (the trackbar) or as
 * "1.25 s" (a marker's time).
 */
using System;
using System.Windows.Media;

namespace Golf.Extensions
{
    public static class MediaExtension
    {
        public static Color ConvertToColor(this string color)
        {
            return (Color)ColorConverter.ConvertFromString(color);
        }

        public static SolidColorBrush ConvertToBrush(this string color)
        {
            return color.ConvertToColor().ToBrush();
        }

        public static SolidColorBrush ToBrush(this Color color)
        {
            return new SolidColorBrush(color);
        }

        public static SolidColorBrush ToBrush(this System.Drawing.Color color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B).ToBrush();
        }

        public static string ToTimeFormat(this double seconds)
        {
            return TimeSpan.FromSeconds(Math.Max(0, seconds)).ToString(@"m\:ss\.ff");
        }

        public static string ToTimeString(this double seconds)
        {
            return $"{seconds:0.00} s";
        }
    }
}
