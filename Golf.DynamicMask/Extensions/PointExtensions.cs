/*
 * Conversion and Euclidean distance helpers for the two point types used by the mask code. Both
 * DistanceTo overloads compute sqrt(dx² + dy²), so (0,0) to (3,4) gives 5.
 */
using System.Drawing;
using BrisaVo.App.Models;
using BrisaVo.Graph;

namespace Golf.DynamicMask.Extensions
{
    public static class PointExtensions
    {
        public static double DistanceTo(this PointD one, PointD two)
        {
            return System.Math.Sqrt(System.Math.Pow((one.X - two.X), 2) + System.Math.Pow(one.Y - two.Y, 2));
        }

        public static PointD ToPointD(this Point<double> point)
        {
            // A null point converts to the origin instead of throwing.
            if (point == null) return new PointD(0, 0);

            return new PointD(point.X, point.Y);
        }
        public static double DistanceTo(this PointF one, PointF two)
        {
            return System.Math.Sqrt(System.Math.Pow((one.X - two.X), 2) + System.Math.Pow(one.Y - two.Y, 2));
        }

        public static PointF ToPointF(this PointF point)
        {
            // Empty maps to Empty, and any other point is copied field by field.
            if (point == PointF.Empty) return PointF.Empty;

            return new PointF(point.X, point.Y);
        }
    }
}
