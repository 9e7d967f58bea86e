/*
 * Compresses frames by run-length encoding their zero cells: nonzero values are copied, and each
 * zero run becomes a pair of a 0 marker and the run length. Zip tags its output as NO_ZERO, and
 * UnZip rebuilds a Frame with the stored size, timestamp, gain delay, units and scale.
 */
using BrisaVo.App.Extensions;
using BrisaVo.SDK.Models;
using System;
using System.Drawing;

namespace BrisaVo.App.Sessions
{
    public class FrameZipper
    {
        public ZippedFrame Zip(IDataFrame frame)
        {
            var data = Zip(frame.ToArray());
            return new ZippedFrame(frame, data)
            {
                ZipVersion = ZipVersion.NO_ZERO
            };
        }

        public IDataFrame UnZip(ZippedFrame zipped)
        {
            var data = UnZip(zipped.GetZippedData(), zipped.Size);
            return new Frame(zipped.Size, data, zipped.TimeStamp, zipped.GainDelay)
            {
                Units = zipped.Units,
                Scale = zipped.Scale
            };
        }

        /// <summary>
        /// A 0 marks a run, and the value after it is the number of cells to skip. The output
        /// starts all zero, so skipped cells stay zero.
        /// </summary>
        private ushort[] UnZip(ushort[] data, Size size)
        {
            ushort[] cells = new ushort[size.Capacity()];
            int cell = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == 0)
                {
                    cell += data[i + 1];
                    i++;
                }
                else
                {
                    cells[cell] = data[i];
                    cell++;
                }
            }
            return cells;
        }

        /// <summary>
        /// Tracing [5,0,0,7,0] gives [5,0,2,7]. The trailing zero run is never written, and UnZip
        /// leaves those cells zero anyway.
        /// </summary>
        private ushort[] Zip(ushort[] data)
        {
            // Twice the input length is enough even in the worst case, where each single zero
            // costs two slots.
            ushort[] zipped = new ushort[data.Length * 2];
            ushort zeroRun = 0;
            int count = 0;
            foreach (ushort value in data)
            {
                if (value == 0)
                {
                    zeroRun += 1;
                    // A full counter is written as a run of its own, so longer runs do not wrap.
                    if (zeroRun == ushort.MaxValue)
                    {
                        zipped[count + 1] = zeroRun;
                        count += 2;
                        zeroRun = 0;
                    }
                }
                else
                {
                    if (zeroRun > 0)
                    {
                        // Only the length is written; the 0 marker slot at count keeps the array's
                        // initial zero.
                        zipped[count + 1] = zeroRun;
                        count += 2;
                        zeroRun = 0;
                    }
                    zipped[count] = value;
                    count++;
                }
            }
            var result = new ushort[count];
            // BlockCopy counts bytes, so the length is doubled for two-byte ushort values.
            Buffer.BlockCopy(zipped, 0, result, 0, result.Length * 2);
            return result;
        }
    }
}
