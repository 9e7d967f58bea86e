/*
 * Holds one analysed frame: its index, seconds since the session's first frame, centre of gravity,
 * and front and back weights, whose sum is TotalWeight.
 */
using BrisaVo.App.Models;

namespace Golf.Model.Analytics
{
    internal class AnalyticFrame
    {
        public int FrameNo { get; set; }
        public double TimeStamp { get; set; }

        public PointD Cog { get; set; }

        public double TotalWeight => TotalBack + TotalFront;
        public double TotalFront { get; set; }
        public double TotalBack { get; set; }
    }
}
