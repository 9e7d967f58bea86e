/*
 * Calculator contract with a Calc entry point taking a FormulaCalcTarget, plus a Reset.
 */
namespace Golf.Bl.Formula
{
    public interface IFormulaCalculator
    {
        void Calc(FormulaCalcTarget target);
        void Reset();
    }
}
