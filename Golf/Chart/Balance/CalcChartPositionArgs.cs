/*
 * Settable bundle of chart sizes, player status, visible seconds, current frame number and a
 * shift, passed as one argument.
 */
namespace Golf.Chart.Balance {

    using Golf.Bl.Sessions;

    public class CalcChartPositionArgs {

        public ChartSizes Sizes { get; set; }
        public PlayerStatus PlayerStatus { get; set; }
        public double VisibleDurationSec { get; set; }
        public int CurrentFrameNo { get; set; }
        public int Shift { get; set; }
    }
}
