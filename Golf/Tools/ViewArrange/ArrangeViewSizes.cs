/*
 * Pixel sizes shared by the view arrangement calculators.
 */
namespace Golf.Tools.ViewArrange
{
    internal class ArrangeViewSizes
    {
        public const int SMALL_MIN_SIZE = 200;
        public const int SIDE_WIDTH = 250;
        public const int BOTTOM_HEIGHT = 50;
    }
}
