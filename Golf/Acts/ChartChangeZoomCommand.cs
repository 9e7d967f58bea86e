/*
 * Command act that zooms a chart in, out or back to its default; each factory sets exactly one of
 * the three flags.
 */
using Golf.Bl.Acts;
using BrisaVo.App.Acts;

namespace Golf.Acts
{
	public class ChartChangeZoomCommand : IAct
	{
		public bool ZoomIn { get; private set; }
		public bool ZoomOut { get; private set; }
		public bool ZoomDefault { get; private set; }

		public static IAct CreateZoomIn() => new ChartChangeZoomCommand { ZoomIn = true };
		public static IAct CreateZoomOut() => new ChartChangeZoomCommand { ZoomOut = true };
		public static IAct CreateZoomDefault() => new ChartChangeZoomCommand { ZoomDefault = true };

		public override string ToString()
		{
			// Flags are checked in the order ZoomIn, then ZoomOut; anything else, including an
			// instance with no flag set, prints as Default.
			var type = ZoomIn ? "ZoomIn" : ZoomOut ? "ZoomOut" : "Default";
			return Code + " " + type;
		}

		public string Code { get; } = Act.CHART_CHANGE_ZOOM;
	}
}
