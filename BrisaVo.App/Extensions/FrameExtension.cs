/*
 * Scans a sensor frame for its largest or smallest reading, optionally limited to the cells a mask
 * marks true. Frame values and mask flags share one row-major layout, so cell (x, y) sits at index
 * width * y + x. With width 4, cell (1, 2) is index 9.
 */
using BrisaVo.SDK.Models;

namespace BrisaVo.App.Extensions
{
    public static class FrameExtension
    {
        public static ushort GetMax(this IDataFrame frame, FrameMask mask)
        {
            // A null mask, as GetActiveMask returns when no mask frame exists, means every cell
            // counts.
            if (mask == null)
            {
                return GetMax(frame);
            }

            var array = frame.GetArray();
            var maskArr = mask.GetArray();
            var height = frame.Height;
            var width = frame.Width;
            // Starts at 0, so a frame with no masked cells, or only zeros, returns 0.
            ushort max = 0;
            // The loops visit cells column by column over a row-major array; only the visiting
            // order differs, not the result.
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    var idx = width * y + x;
                    if (!maskArr[idx])
                    {
                        continue;
                    }
                    if (max < array[idx])
                    {
                        max = array[idx];
                    }
                }
            }

            return max;
        }

        public static ushort GetMax(this IDataFrame frame)
        {
            var array = frame.GetArray();
            var height = frame.Height;
            var width = frame.Width;
            ushort max = 0;
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    var idx = width * y + x;
                    if (max < array[idx])
                    {
                        max = array[idx];
                    }
                }
            }

            return max;
        }

        /// <summary>
        /// Requires a mask with one flag per frame cell.
        /// </summary>
        public static ushort GetMin(this IDataFrame frame, FrameMask mask)
        {
            var array = frame.GetArray();
            var maskArr = mask.GetArray();
            var height = frame.Height;
            var width = frame.Width;
            // Starts at the ushort maximum, so 65535 comes back when the mask selects no cell.
            ushort min = ushort.MaxValue;
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    var idx = width * y + x;
                    if (!maskArr[idx])
                    {
                        continue;
                    }
                    if (min > array[idx])
                    {
                        min = array[idx];
                    }
                }
            }

            return min;
        }
    }
}
