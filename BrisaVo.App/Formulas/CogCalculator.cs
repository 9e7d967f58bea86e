using BrisaVo.App.Models;
using BrisaVo.SDK.Models;

namespace BrisaVo.App.Formulas
{
    /// <summary>
    /// Centre of pressure over the cells a mask selects, in cells (cell x, y lies at x, y).
    /// </summary>
    public class CogCalculator
    {
        /// <summary>
        /// Null when the masked total pressure (sum over Scale) is zero or below minimalTotal.
        /// </summary>
        public PointD Calc(IDataFrame frame, FrameMask mask, double minimalTotal)
        {
            var values = frame.GetArray();
            var cells = mask.GetArray();
            double sum = 0, sumX = 0, sumY = 0;
            for (var i = 0; i < values.Length; i++)
            {
                if (!cells[i])
                    continue;
                sum += values[i];
                sumX += values[i] * (i % frame.Width);
                sumY += values[i] * (i / frame.Width);
            }

            if (sum == 0 || sum / frame.Scale < minimalTotal)
                return null;
            return new PointD(sumX / sum, sumY / sum);
        }
    }
}
