/*
 * Provides edge filters over a frame's flattened pressure array. SobelFilter runs KernelFilter
 * twice, once with a horizontal and once with a vertical kernel. It combines the two results per
 * cell as the square root of the sum of squares, truncated to ushort, so 3 and 4 give 5. Both
 * methods return a new Frame with the input's Size, Scale, Units and TimeStamp.
 */
using System;
using BrisaVo.SDK.Models;
using Accord.Math;
using System.Linq;

namespace Golf.DynamicMask
{
    public static class DynamicFrameExtension
    {
        public static IDataFrame SobelFilter(this IDataFrame frame)
        {
            var Gx = new double[] { -1, -2, -1, 0, 0, 0, 1, 2, 1};
            var Gy = new double[] { -1, 0, 1, -2, 0, 2, -1, 0, 1 };

            // Squares are taken in double, so they cannot overflow ushort before summing.
            var xSquares = frame.KernelFilter(Gx).GetArray().Select(a => (double)a * a).ToArray();
            var ySquares = frame.KernelFilter(Gy).GetArray().Select(a => (double)a * a).ToArray();

            var magnitudes = xSquares.Zip(ySquares, (a,b) => (ushort)Math.Sqrt(a+b)).ToArray();

            return new Frame(frame.Size, magnitudes)
            {
                Scale = frame.Scale,
                Units = frame.Units,
                TimeStamp = frame.TimeStamp
            };
        }


        public static IDataFrame KernelFilter(this IDataFrame frame, double[] kernel)
        {
            // Each convolved value is kept as its magnitude, cast to ushort, so a negative gradient
            // does not wrap; Scale, Units and TimeStamp are copied to the result.
            var newFrameVector = Matrix.Convolve(frame.GetArray().Select(x => (double)x).ToArray(), kernel, true).Select(d => (ushort)Math.Abs(d)).ToArray();

            return new Frame(frame.Size, newFrameVector)
            {
                Scale = frame.Scale,
                Units = frame.Units,
                TimeStamp = frame.TimeStamp                
            };
        }
    }
}
