/*
 * Immutable grid cell with its pressure reading. FrameObject keys its points dictionary by the
 * Point value, which is rebuilt on each access.
 */
using System.Drawing;

namespace Golf.DynamicMask.Objects
{
    public class PressurePoint
    {
        public int X { get; }
        public int Y { get; }
        public int Pressure { get; }
        public Point Point => new Point(X, Y);

        public PressurePoint(int x, int y, int pressure)
        {
            Pressure = pressure;
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return $"x:{X} y:{Y}, pressure: {Pressure}";
        }
    }
}
