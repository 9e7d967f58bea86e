/*
 * Holds the chart window state that ChartRangeCalculator.Calc fills in and receives back as the
 * previous state on the next call.
 */
using BrisaVo.App.Models;

namespace Golf.Chart.Balance
{
    public class ChartRange
    {
        public Range FrameRange { get; set; }
        public int CurrentFrameNo { get; set; }

        /// <summary>
        /// Длительность секунд для просмотра нарисованного frameRange
        /// </summary>
        public double VisibleDurationSec { get; set; }
        public Range TheoreticalRange { get; set; }

        public RangeD TimeRange { get; set; }
    }
}
