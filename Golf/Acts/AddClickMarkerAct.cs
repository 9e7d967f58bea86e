/*
 * Act that carries the frame number and the time at which a click marker is added.
 */
using Golf.Bl.Acts;
using BrisaVo.App.Acts;
using System;

namespace Golf.Acts
{
	internal struct AddClickMarkerAct : IAct
	{
		public string Code => Act.ADD_CLICK_MARKER;

		public int NoFrame { get; set; }
		public DateTime Now { get; }

		public AddClickMarkerAct(int noFrame, DateTime now)
		{
			NoFrame = noFrame;
			Now = now;
		}
	}
}
