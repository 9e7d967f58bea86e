/*
 * Sums the frame over the left and right drawn masks and divides each by the frame scale, storing
 * the left pressure and the total on the formula frame; the right value goes only into the total.
 */
using System.Collections.Generic;
using BrisaVo.App.Masks;
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Models;

namespace Golf.Bl.Formula.Calculators
{
    public class TotalPressureFormulaCalculator : IFormulaCalculator
    {
        private readonly DrawnMask _leftMask;
        private readonly DrawnMask _rightMask;

        public TotalPressureFormulaCalculator(IList<DrawnMask> masks)
        {
            // Left and right come from masks 1 and 2, so the list needs at least three entries.
            _leftMask = masks[1];
            _rightMask = masks[2];
        }
        
        #region IFormulaCalculator Members

        public void Calc(FormulaCalcTarget target)
        {
            target.FormulaFrame.PressureLeft = Calc(target.Frame, _leftMask);
            var pressureRight = Calc(target.Frame, _rightMask);
            target.FormulaFrame.PressureTotal = target.FormulaFrame.PressureLeft + pressureRight;
        }

        private double Calc(IDataFrame frame, FrameMask mask)
        {
            var sum = frame.Sum(mask);
            // Sums 200 and 100 with scale 10 give left 20 and total 30.
            return sum / frame.Scale;
        }

        public void Reset()
        {
        }

        #endregion
    }
}
