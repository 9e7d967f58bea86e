using BrisaVo.SDK.Models;

namespace Golf.Bl.Formula
{
    /// <summary>
    /// One frame of a session and the formula values its calculators write for it.
    /// </summary>
    public class FormulaCalcTarget
    {
        public IDataFrame Frame { get; set; }
        public IFormulaFrame FormulaFrame { get; set; }
    }
}
