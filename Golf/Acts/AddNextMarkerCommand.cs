/*
 * Command act that asks a chart to add the next marker, stamped with the given time.
 */
using Golf.Bl.Acts;
using BrisaVo.App.Acts;
using System;

namespace Golf.Acts
{
	public class AddNextMarkerCommand : IAct
	{
		public DateTime Now { get; }
		public string Code { get; } = Act.ADD_NEXT_MARKER;

		public AddNextMarkerCommand(DateTime now)
		{
			Now = now;
		}
	}
}
