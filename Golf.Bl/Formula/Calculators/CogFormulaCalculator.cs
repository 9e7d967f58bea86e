/*
 * Sets each formula frame's Cog from CogCalculator run over the first drawn mask, with the app's
 * minimal total psi as threshold; it keeps no state between frames, so Reset has nothing to clear.
 */
using System.Collections.Generic;
using Golf.Model.Configs;
using BrisaVo.App.Formulas;
using BrisaVo.App.Masks;
using BrisaVo.SDK.Extensions;

namespace Golf.Bl.Formula.Calculators
{
    public class CogFormulaCalculator : IFormulaCalculator
    {
        private readonly CogCalculator _calculator;
        private readonly DrawnMask _mask;

        public CogFormulaCalculator(IList<DrawnMask> masks)
        {
            // masks needs at least one entry; only the first is read.
            _mask = masks[0];
            _calculator = new CogCalculator();
        }
        
        #region IFormulaCalculator Members

        public void Calc(FormulaCalcTarget target)
        {
            target.FormulaFrame.Cog = _calculator.Calc(target.Frame, _mask, GolfConfig.App.MinimalTotalPsiForCalculation);
        }

        public void Reset()
        {
        }

        #endregion
    }
}
