/*
 * Marks recent centre-of-gravity positions as small gray squares in an int-per-pixel output array.
 * It reads them from the formula pack over the range of history that ends at the current position.
 */
using System;
using System.Drawing;
using System.Linq;
using Golf.Bl.Formula;
using BrisaVo.App.Models;
using BrisaVo.App.Settings;
using Range = BrisaVo.App.Models.Range;

namespace Golf.Player._2D.Cog
{
    public class CogHistoryDrawer
    {
        private const int RADIUS = 3;
        private readonly int _historyLength;
        private readonly IFormulaPack _pack;

        public CogHistoryDrawer(int historyLength, IFormulaPack pack)
        {
            _historyLength = historyLength;
            _pack = pack;
        }

        public void DrawLine(int[] output, ImageVisiblePars vis, int position)
        {
            // Null Cog entries stay in this array, so they count toward the minimum of three but
            // are skipped when drawing.
            var centers = _pack
                .Get(new Range(position - _historyLength, position))
                .Select(x => x.Cog).ToArray();

            if (centers.Length < 3)
            {
                return;
            }
        
            // Each mark is shifted down by half of a unit's draw width.
            var offset = vis.UnitDrawSize.Width / 2.0f;

            var gray = Color.Gray.ToArgb();
            foreach (var p in centers.Where(x => x != null))
            {
                var x = (p.X - vis.VisiblePartOfDataFrame.X) / vis.SizeOfDataFrame.Width * vis.VizSize.Width;
                var y = (p.Y - vis.VisiblePartOfDataFrame.Y) / vis.SizeOfDataFrame.Height * vis.VizSize.Height + offset;

                var intX = Convert.ToInt32(x);
                var intY = Convert.ToInt32(y);

                // Each mark fills a RADIUS by RADIUS square whose top-left pixel is (intX, intY).
                for (int i = 0; i < RADIUS; i++)
                {
                    var rowStart = ((intY + i) * vis.VizSize.Width + intX);
                    // The square stops when its row starts before the array or would run past the
                    // array's end.
                    if (output.Length <= rowStart + RADIUS || rowStart < 0) break;

                    for (int j = 0; j < RADIUS; j++)
                    {
                        // A column left or right of the image would land on the row before or after.
                        if (intX + j < 0 || intX + j >= vis.VizSize.Width) continue;
                        var index = rowStart + j;
                        output[index] = gray;
                    }
                }
            }
        }
    }
}
