/*
 * Makes the candidate major steps of a chart axis for ChartAxisIntervalSplitter, which wants them
 * ascending: each seed times every power of ten from 10^0 up to 10^(DECADES-1); for example the
 * seeds 1, 2, 5 give 1, 2, 5, 10, 20, 50, ...
 */
using System.Collections.Generic;
using System.Linq;

namespace Golf.Chart.Intervals
{
    public class AxisDistributorGenerator
    {
        private const int DECADES = 12;

        public double[] Generate(params double[] seeds)
        {
            var result = new List<double>();
            var factor = 1.0;
            for (var decade = 0; decade < DECADES; decade++, factor *= 10)
                result.AddRange(seeds.Select(seed => seed * factor));
            return result.OrderBy(x => x).ToArray();
        }
    }
}
