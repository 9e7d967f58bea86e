/*
 * Holds one rectangle to paint: its top-left corner, width, height and a single colour, all fixed
 * at construction. The constructor takes left before top, though the properties list Top first.
 */
using System.Windows.Media;

namespace Golf.Paint
{
    public class RectanglePaintModel
    {
        public Color Color { get; }
        public double Top { get; }
        public double Left { get; }
        public double Width { get; }
        public double Height { get; }

        public RectanglePaintModel(double left, double top, double width, double height, Color color)
        {
            Color = color;
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }
    }
}
