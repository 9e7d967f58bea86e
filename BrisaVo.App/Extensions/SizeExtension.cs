/*
 * Number of cells in a grid size: width times height, so 4 by 3 gives 12.
 */
using System.Drawing;

namespace BrisaVo.App.Extensions
{
    public static class SizeExtension
    {
        public static int Capacity(this Size size)
        {
            return size.Width * size.Height;
        }
    }
}
