/*
 * Command act that switches the chart type between two-hand and total-force display. Each factory
 * sets exactly one flag. An instance built with new has both flags false, and ToString reports it
 * as TwoHands, because only UseTotalForce is checked.
 */
using Golf.Bl.Acts;
using BrisaVo.App.Acts;

namespace Golf.Acts
{
	public class ChartChangeTypeChartCommand : IAct
	{
		public bool UseTwoHands { get; private set; }
		public bool UseTotalForce { get; private set; }

		public static IAct CreateUseTwoHands() => new ChartChangeTypeChartCommand { UseTwoHands = true, UseTotalForce = false };
		public static IAct CreateUseTotalForce() => new ChartChangeTypeChartCommand { UseTotalForce = true, UseTwoHands = false };

		public override string ToString()
		{
			var type = UseTotalForce ? "TotalForce" : "TwoHands";
			return Code + " " + type;
		}

		public string Code { get; } = Act.CHART_CHANGE_TYPE_CHART;
	}
}
