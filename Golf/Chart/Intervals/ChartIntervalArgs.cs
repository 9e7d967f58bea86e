/*
 * The steps ChartAxisIntervalSplitter walks an axis with: how many minor steps fit in the range,
 * a minor and a major step in values, a minor step in pixels, and the first tick's value and its
 * pixel offset from the start of the axis.
 */
namespace Golf.Chart.Intervals
{
    public class ChartIntervalArgs
    {
        public int MinorStepsCount { get; set; }

        public double ValueMinorStep { get; set; }

        public double ValueMajorStep { get; set; }

        public double PositionStep { get; set; }

        public double ShiftValue { get; set; }

        public double ShiftPosition { get; set; }
    }
}
