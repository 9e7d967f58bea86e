/*
 * Uses the same latch logic as the column-8 calculator, but columns 112 and above are summed as
 * left and columns 0 to 111 as right, each cell divided by Scale. _firstStep persists across Calc
 * calls. While it is true and left exceeds the start threshold, AutoPressureTotal gets left plus
 * right.
 */
using Golf.Bl.Formula;
using Golf.Model.Sessions;
using System;

namespace Golf.DynamicMask
{
    public class AutoTotalPressureFormulaCalculatorPitcher6Devices : IFormulaCalculator
    {
        private const double PSI_TO_POUND_FACTOR = 0.36;
        private const double START_SESSION_PRESSURE = 55.55555555555556;
        private const double STOP_PRESSURE = 13.88888888888889;
        private bool _firstStep = true;

        public AutoTotalPressureFormulaCalculatorPitcher6Devices(Func<ISession> sessionFunc)
        {
        }

        public void Calc(FormulaCalcTarget target)
        {

            var frame = target.Frame;
            var array = frame.GetArray();

            double left = 0;
            double right = 0;

            for (var col = 0; col < frame.Width; col++)
            {
                for (var row = 0; row < frame.Height; row++)
                {
                    // The split is fixed at column 112, so a frame narrower than 113 columns puts
                    // every cell into right and leaves left at 0.
                    if (col > 111)
                    {
                        left += array[(row * frame.Width) + col] / frame.Scale;
                    }
                    else if (col < 112)
                    {
                        right += array[(row * frame.Width) + col] / frame.Scale;
                    }
                }
            }

            if (!_firstStep)
                _firstStep = left >= START_SESSION_PRESSURE && right < START_SESSION_PRESSURE;
           
            // The latch closes when left drops under the stop threshold while right is above the
            // start one. PressureLeft and PressureTotal below are written either way.
            if (left > START_SESSION_PRESSURE && _firstStep)
                target.FormulaFrame.AutoPressureTotal = right + left;
            else if (left < STOP_PRESSURE && right > START_SESSION_PRESSURE)
                _firstStep = false;

            target.FormulaFrame.PressureLeft = left;
            target.FormulaFrame.PressureTotal = right + left;
        }

        public void Reset()
        {
        }
    }
}
