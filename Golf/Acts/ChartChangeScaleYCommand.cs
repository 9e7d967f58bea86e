/*
 * Command act that switches the chart's Y scale between the putter scale and the default one. Each
 * factory sets exactly one flag. ToString checks only UsePutter, so an instance with neither flag
 * set prints as Default.
 */
using Golf.Bl.Acts;
using BrisaVo.App.Acts;

namespace Golf.Acts
{
	public class ChartChangeScaleYCommand : IAct
	{
		public bool UsePutter { get; private set; }

		public bool UseDefault { get; private set; }
		public static IAct CreateUsePutter() => new ChartChangeScaleYCommand { UsePutter = true, UseDefault = false };
		public static IAct CreateUseDefault() => new ChartChangeScaleYCommand { UseDefault = true, UsePutter = false };

		public override string ToString()
		{
			var type = UsePutter ? "Putter" : "Default";
			return Code + " " + type;
		}

		public string Code { get; } = Act.CHART_CHANGE_SCALE_Y;
	}
}
