/*
 * Computes grip pressure for each frame. Left and right are mask sums, and the total sums columns
 * 10 to 15 over rows 0 to 15. Each value is divided by the frame scale and stored on the formula
 * frame.
 */
using System.Collections.Generic;
using System.Linq;

using Golf.Bl.Formula;

using BrisaVo.App.Logs;
using BrisaVo.App.Masks;
using BrisaVo.SDK.Extensions;

using static BrisaVo.App.Di;

namespace Golf.DynamicMask;

public class AutoTotalPressureSensorGripGolf : IFormulaCalculator
{

    #region Fields

    private readonly DrawnMask _fullMask;
    private readonly DrawnMask _leftMask;
    private readonly DrawnMask _rightMask;

    private readonly ILogger _logger = Get<ILogger>();

    #endregion

    /// <summary>
    /// Needs at least three masks, which are taken in order from entries 0, 1 and 2.
    /// </summary>
    public AutoTotalPressureSensorGripGolf(IList<DrawnMask> masks)
    {
        _fullMask = masks[0];
        _leftMask = masks[1];
        _rightMask = masks[2];
    }


    public void Calc(FormulaCalcTarget target)
    {
        var frame = target.Frame;

        var array = frame.GetArray();

        int width = frame.Width;
        // The height is fixed at 16, not read from the frame. The frame needs at least 16 rows and
        // a width above 15, or the array index goes out of range.
        int height = 16;

        double totalPressureLeft = frame.Sum(_leftMask);
        double totalPressureRight = frame.Sum(_rightMask);

        double totalPressureTotal = 0;

        for (int y = 0; y < height; y++)
        {
            for (int x = 10; x < 16; x++)
            {
                var pressure = array[y * width + x];

                if (y >= 0 && y < 16)
                {
                    totalPressureTotal += pressure;
                }
            }
        }

        totalPressureLeft = totalPressureLeft / frame.Scale;
        totalPressureRight = totalPressureRight / frame.Scale;
        totalPressureTotal = totalPressureTotal / frame.Scale;

        target.FormulaFrame.PressureLeft = totalPressureLeft;
        target.FormulaFrame.PressureRight = totalPressureRight;
        target.FormulaFrame.PressureTotal = totalPressureTotal;

        // Receives the same scaled value as PressureTotal.
        target.FormulaFrame.AutoPressureTotal = totalPressureTotal;
    }

    /// <summary>
    /// Nothing to clear, since Calc keeps no state between frames.
    /// </summary>
    public void Reset()
    {
    }
}
