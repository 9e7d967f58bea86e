using System.Drawing;

namespace BrisaVo.App.ALGO
{
    /// <summary>
    /// Frame cells outlined in one colour over the 2D image.
    /// </summary>
    public class ColoredRectangle
    {
        public Rectangle Rectangle { get; set; }
        public Color Color { get; set; }
    }
}
