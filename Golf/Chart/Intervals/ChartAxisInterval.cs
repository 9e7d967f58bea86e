/*
 * One tick of a chart axis: whether it is a major tick, its label (empty for a minor tick) and its
 * distance in pixels from the start of the axis.
 */
namespace Golf.Chart.Intervals
{
    public class ChartAxisInterval
    {
        public bool IsMajor { get; set; }

        public string Label { get; set; }

        public int PositionInPx { get; set; }
    }
}
