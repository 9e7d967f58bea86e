/*
 * Splits each pressure frame into left and right sums and keeps an automatic total only while the
 * left side bears the load. Calc adds every cell divided by Scale, with columns 0 to 8 going to
 * left and the rest to right. _firstStep carries a latch from one call to the next. PressureLeft
 * and PressureTotal are written on every call.
 */
using Golf.Bl.Formula;
using Golf.Model.Sessions;
using System;

namespace Golf.DynamicMask
{
    public class AutoTotalPressureFormulaCalculator : IFormulaCalculator
    {
        private const double PSI_TO_POUND_FACTOR = 0.36;
        private const double START_SESSION_PRESSURE = 55.55555555555556;
        private const double STOP_PRESSURE = 13.88888888888889;
        private readonly Func<ISession> _sessionFunc;
        private bool _firstStep = true;

        public AutoTotalPressureFormulaCalculator(Func<ISession> sessionFunc)
        {
            _sessionFunc = sessionFunc;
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
                    if (col <= 8)
                    {
                        left += array[(row * frame.Width) + col] / frame.Scale;
                    }
                    else if (col > 8)
                    {
                        right += array[(row * frame.Width) + col] / frame.Scale;
                    }
                }
            }

            // A closed latch reopens only when left reaches the start threshold while right stays
            // below it. For example, if left 5 and right 70 closed it, a frame with left 60 and
            // right 10 reopens it and records 70 as AutoPressureTotal.
            if (!_firstStep)
                _firstStep = left >= START_SESSION_PRESSURE && right < START_SESSION_PRESSURE;
           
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
