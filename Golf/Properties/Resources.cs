/*
 * The images of the 2D view, embedded in the program as Golf.Properties.<name>.png: the pitcher
 * background (lines or circles, left or right) and the centre-of-gravity mark (small for small
 * cells). Each read gives a new bitmap.
 */
using System.Drawing;

namespace Golf.Properties
{
    internal static class Resources
    {
        internal static Bitmap linesLeft2 => load(nameof(linesLeft2));
        internal static Bitmap linesRight2 => load(nameof(linesRight2));
        internal static Bitmap circlesLeft2 => load(nameof(circlesLeft2));
        internal static Bitmap circlesRight2 => load(nameof(circlesRight2));
        internal static Bitmap CenterOfGravity2D_Image => load(nameof(CenterOfGravity2D_Image));
        internal static Bitmap CenterOfGravity2DSmall_Image => load(nameof(CenterOfGravity2DSmall_Image));

        private static Bitmap load(string name)
        {
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream($"Golf.Properties.{name}.png"));
        }
    }
}
