/*
 * Sets DispersionIndexLeft to the left pressure's share of left plus right, in percent, from
 * pressures already stored on the formula frame. TotalPressureFormulaCalculator fills PressureLeft
 * and PressureTotal, so they must be set before this runs.
 */
using BrisaVo.App.Extensions;
using BrisaVo.SDK.Models;
using Golf.Model.Configs;

namespace Golf.Bl.Formula.Calculators
{
    public class DispersionIndexFormulaCalculator : IFormulaCalculator
    {
        public void Calc(FormulaCalcTarget target)
        {
            var formulaFrame = target.FormulaFrame;
            // Only imperial frames are checked against the minimal total psi; below it the index
            // is pinned at 50.
            if (target.Frame.Units == BrisaVoDataUnits.Imperial && formulaFrame.PressureTotal < GolfConfig.App.MinimalTotalPsiForCalculation)
            {
                formulaFrame.DispersionIndexLeft = 50.0;
                return;
            }
            
            formulaFrame.DispersionIndexLeft = Calc(formulaFrame.PressureLeft, formulaFrame.PressureLeft + formulaFrame.PressureRight);
        }

        #region IFormulaCalculator Members

        private double Calc(double pressure, double fullPressure)
        {
            if (fullPressure.IsZero())
            {
                return 0.0;
            }

            // Left 30 and right 10 give 30 / 40 * 100 = 75; a zero sum gives 0.
            return pressure / fullPressure * 100;
        }

        public void Reset()
        {
        }

        #endregion
    }
}
