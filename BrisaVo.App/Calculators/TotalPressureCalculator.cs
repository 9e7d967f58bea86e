/*
 * Sums sensor readings over the cells a mask selects and scales the sum into a total pressure.
 * Other overloads also count the non-zero cells and track the largest reading. Frame values and
 * mask flags share a row-major layout, so cell (x, y) is index width * y + x.
 */
using BrisaVo.SDK.Models;

namespace BrisaVo.App.Calculators
{
    public class TotalPressureCalculator
    {
        /// <summary>
        /// Requires a non-null mask with one flag per frame cell. Unmasked cells are skipped, and
        /// zero readings add nothing.
        /// </summary>
        public void Calc(IDataFrame frame, FrameMask mask, out double pressure)
        {
            var array = frame.GetArray();
            var maskArr = mask.GetArray();
            var height = frame.Height;
            var width = frame.Width;
            var sum = 0;
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    if (!maskArr[width * y + x])
                    {
                        continue;
                    }
                    sum += array[width * y + x];
                }
            }

            // Divides the raw sum by the frame's Scale: a sum of 200 with Scale 10 gives 20.
            pressure = sum / frame.Scale;
        }

        /// <summary>
        /// Also counts masked cells with a reading above zero. Masked values 0, 3 and 5 give count
        /// 2 and sum 8.
        /// </summary>
        public void Calc(IDataFrame frame, FrameMask mask, out double pressure, out int nonZeroCount)
        {
            var array = frame.GetArray();
            var maskArr = mask.GetArray();
            var height = frame.Height;
            var width = frame.Width;
            var sum = 0;
            var count = 0;
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    if (!maskArr[width * y + x])
                    {
                        continue;
                    }

                    ushort value = array[width * y + x];
                    if (value > 0)
                    {
                        count++;
                        sum += value;
                    }
                }
            }

            nonZeroCount = count;
            pressure = sum / frame.Scale;
        }

        public void Calc(IDataFrame frame, FrameMask mask, out double pressure, out int nonZeroCount, out int maxPressureValue)
        {
            var array = frame.GetArray();
            var maskArr = mask.GetArray();
            var height = frame.Height;
            var width = frame.Width;
            var sum = 0;
            var count = 0;
            var max = 0;
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    if (!maskArr[width * y + x])
                    {
                        continue;
                    }

                    ushort value = array[width * y + x];
                    // For an unsigned reading this only skips zeros, which therefore count toward
                    // neither the sum nor the max.
                    if (value <= 0)
                    {
                        continue;
                    }

                    count++;
                    sum += value;
                    if (value > max)
                    {
                        max = value;
                    }
                }
            }

            nonZeroCount = count;
            pressure = sum / frame.Scale;
            // The max stays 0 when no masked cell is non-zero; with masked values 0, 3 and 5 it is
            // 5.
            maxPressureValue = max;
        }
    }
}
