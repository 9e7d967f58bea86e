/*
 * Holds chart settings: axis division values, and a visible duration that defaults to 10 with
 * bounds of 1 and 600.
 */
namespace Golf.Model.Configs
{
    public class ChartConfig
    {
        public double[] TimeAxisDistributors { get; set; }
        public double[] PercentAxisDistributors { get; set; }
        public int VisibleDurationDefault { get; set; } = 10;
        public int VisibleDurationMin { get; set; } = 1;
        public int VisibleDurationMax { get; set; } = 600;
    }
}
