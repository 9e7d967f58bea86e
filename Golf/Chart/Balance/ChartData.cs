/*
 * Holds one computed balance chart for drawing: screen points for both series, the current-frame
 * line, the axis ranges, the horizontal scale and the frames it was built from.
 */
using System.Collections.Generic;
using System.Windows;
using Golf.Bl.Formula;
using Golf.Model;
using Golf.Paint;
using BrisaVo.App.Models;

namespace Golf.Chart.Balance
{
    public class ChartData
    {
        public IList<Point> Left { get; set; }

        public IList<Point> Right { get; set; }

        public LinePoints CurrentFrame { get; set; }

        public RangeD PercentRange { get; set; }

        public RangeD TimeRange { get; set; }

        public double ScaleX { get; set; }

        public IFormulaFrame[] FormulaData { get; set; }
    }
}
