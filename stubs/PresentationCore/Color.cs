/*
 * Stand-in for WPF's PresentationCore, which runs on Windows only and which the tests, built without
 * the Windows desktop framework, do not load. The tests put this assembly in its place so that the
 * program's plain classes that hold WPF colours (Golf.Controls.AppColor, read by the session player for
 * its masks) run; it holds only the colour that they use.
 */
namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromRgb(byte r, byte g, byte b) => new Color { A = 255, R = r, G = g, B = b };
    }
}
