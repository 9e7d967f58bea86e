/*
 * Holds only the two endpoints (X1, Y1) and (X2, Y2) of a line, fixed at construction, with none
 * of the colour or text that LinePaintModel carries.
 */
using System.Windows;
using Golf.Bl;
using Golf.Bl.Formula;
using BrisaVo.App.Models;
using BrisaVo.App.Settings;
using BrisaVo.SDK.Models;

namespace Golf.Paint
{
    public class LinePoints
    {
        public double X1 { get; }
        public double Y1 { get; }
        public double X2 { get; }
        public double Y2 { get; }

        public LinePoints(double x1, double y1, double x2, double y2)
        {
            X1 = x1;
            Y1 = y1;
            X2 = x2;
            Y2 = y2;
        }
    }
}
