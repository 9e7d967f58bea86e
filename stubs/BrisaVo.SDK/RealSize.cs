// Stands in for the board maker's SDK: a physical size (width and height in length units).
namespace BrisaVo.SDK
{
    public class RealSize
    {
        public RealSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }
    }
}
