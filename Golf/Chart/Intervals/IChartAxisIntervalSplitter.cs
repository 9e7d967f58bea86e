/*
 * Contract for splitting an axis value range into intervals for a given screen size and a given
 * set of distributors.
 */
using System.Collections.Generic;

namespace Golf.Chart.Intervals
{
	public interface IChartAxisIntervalSplitter
	{
		IList<Intervals.ChartAxisInterval> Split(double minValue, double maxValue, int screenSize, double[] distributors);
	}
}
