namespace BrisaVo.App.Models
{
    /// <summary>
    /// Values From to To, such as the seconds or percents a chart axis spans.
    /// </summary>
    public struct RangeD
    {
        public double From { get; }
        public double To { get; }

        public RangeD(double from, double to)
        {
            From = from;
            To = to;
        }
    }
}
