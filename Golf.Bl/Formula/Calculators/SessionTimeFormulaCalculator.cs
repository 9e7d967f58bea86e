using System;

namespace Golf.Bl.Formula.Calculators
{
    /// <summary>
    /// Seconds from the first frame it is given, which the formula pack makes frame 0.
    /// </summary>
    public class SessionTimeFormulaCalculator : IFormulaCalculator
    {
        private DateTime? _start;

        public void Calc(FormulaCalcTarget target)
        {
            _start ??= target.Frame.TimeStamp;
            target.FormulaFrame.SessionTime = (target.Frame.TimeStamp - _start.Value).TotalSeconds;
        }

        public void Reset()
        {
        }
    }
}
