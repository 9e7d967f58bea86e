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
                ZipVersion = "NO_ZERO"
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

        private ushort[] UnZip(ushort[] data, Size size)
        {
            ushort[] array = new ushort[size.Capacity()];
            int num = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == 0)
                {
                    num += data[i + 1];
                    i++;
                }
                else
                {
                    array[num] = data[i];
                    num++;
                }
            }
            return array;
        }

        private ushort[] Zip(ushort[] data)
        {
            ushort[] array = new ushort[data.Length * 2];
            ushort num = 0;
            int num2 = 0;
            foreach (ushort num3 in data)
            {
                if (num3 == 0)
                {
                    num += 1;
                    // A full counter is written as a run of its own, so longer runs do not wrap.
                    if (num == ushort.MaxValue)
                    {
                        array[num2 + 1] = num;
                        num2 += 2;
                        num = 0;
                    }
                }
                else
                {
                    if (num > 0)
                    {
                        array[num2 + 1] = num;
                        num2 += 2;
                        num = 0;
                    }
                    array[num2] = num3;
                    num2++;
                }
            }
            var array2 = new ushort[num2];
            int num4 = array2.Length * 2;
            Buffer.BlockCopy(array, 0, array2, 0, num4);
            return array2;
        }
    }
}
