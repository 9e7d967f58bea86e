/*
 * Splits each frame into left and right parts at the first gap between loaded columns and writes
 * the left and total pressure to the formula frame. Columns are summed, and those reaching
 * frame.Scale are kept. The midpoint of the first break in that run becomes the split line.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Extensions;
using Golf.Bl.Formula;
using Golf.Model.Sessions;
using BrisaVo.App;
using BrisaVo.App.Masks;
using BrisaVo.App.Models;
using BrisaVo.SDK;
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Models;

namespace Golf.DynamicMask
{
    public class TotalPressureDynamicFormulaCalculator : IFormulaCalculator
    {
        private readonly Func<ISession> _sessionFunc;
        private readonly IList<DrawnMask> _masks;

        public TotalPressureDynamicFormulaCalculator(Func<ISession> sessionFunc)
        {
            _sessionFunc = sessionFunc;
            // The session is invoked only once, at construction, and each mask gets its list index
            // as No.
            _masks = InitMasks(sessionFunc.Invoke().GetVisibleData().Selections.Masks);
        }

        private IList<DrawnMask> InitMasks(IList<DrawnMask> masks)
        {
            // index mask
            for (int i = 0; i < masks.Count; i++)
            {
                masks[i].No = i;
            }

            return masks;
        }


        public void Calc(FormulaCalcTarget target)
        {
            var frame = target.Frame;
            var width = frame.Size.Width;

            var array = frame.GetArray();
            if (array.Any())
            {
                // Cell i sits in column i % width, a row-major layout. GroupBy keeps keys in
                // first-seen order, so after ToArray the position in the array is the column x. A
                // column is kept when its sum is at least frame.Scale.
                var loadedColumns = array
                    .Select((el, i) => new
                    {
                        // x
                        Key = i % width,
                        Val = el,
                    })
                    .GroupBy(a => a.Key)
                    .Select(a => a.Sum(b => b.Val))
                    .ToArray()
                    .Select((a, i) => new
                    {
                        Val = a - frame.Scale,
                        Index = i,
                    })
                    .Where(a => a.Val >= 0)
                    .Select(a => a.Index)
                    .ToList();

                if (loadedColumns != null && loadedColumns.Any())
                {
                    var step = 0;
                    // Stops at the first pair of kept columns that are not adjacent; with no gap,
                    // step ends at the last index.
                    for (step = 0; step < loadedColumns.Count - 1; step++)
                    {
                        if (loadedColumns[step + 1] - loadedColumns[step] != 1)
                        {
                            break;
                        }
                    }

                    // A step on the final column means there is no gap, so the frame is left
                    // unchanged.
                    if (step < loadedColumns.Count - 1)
                    {
                        var x1 = loadedColumns[step];
                        var x2 = loadedColumns[step + 1];

                        // Splits midway across the first gap. With columns 3,4,5 then 9, step is 2
                        // and the split is (5+9)/2 = 7.
                        var splitX = (x1 + x2) / 2;
                        // A split at column 0 or at or beyond the width leaves the formula frame
                        // untouched.
                        if (splitX > 0 && splitX < frame.Size.Width)
                        {
                            var rect1 = new Rectangle(0, 0, splitX, frame.Size.Height);
                            var rect2 = new Rectangle(splitX, 0, frame.Size.Width, frame.Size.Height);

                            var mask1 = new FrameMask(frame.Size, rect1);
                            var mask2 = new FrameMask(frame.Size, rect2);
                            var pressure1 = frame.Sum(mask1) / frame.Scale;
                            var pressure2 = frame.Sum(mask2) / frame.Scale;

                            // Only PressureLeft and PressureTotal are written; the right share is
                            // their difference.
                            target.FormulaFrame.PressureLeft = pressure1;
                            target.FormulaFrame.PressureTotal = pressure2 + pressure1;
                        }
                    }
                }
            }
        }

        private double Calc(IDataFrame frame, FrameMask mask)
        {
            return frame.Sum(mask) / frame.Scale;
        }

        /// <summary>
        /// Calc keeps no state between frames, so there is nothing to clear.
        /// </summary>
        public void Reset()
        {
        }
    }
}
