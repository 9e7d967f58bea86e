namespace BrisaVo.App.Models
{
    /// <summary>
    /// A point in frame cells, such as a centre of pressure.
    /// </summary>
    public class PointD
    {
        public double X { get; set; }
        public double Y { get; set; }

        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }

        public PointD Clone() => new PointD(X, Y);
    }
}
