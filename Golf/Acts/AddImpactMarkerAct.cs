/*
 * Act that carries the frame number and the time at which an impact marker is added.
 */
using Golf.Bl.Acts;
using BrisaVo.App.Acts;
using System;

namespace Golf.Acts
{
	internal struct AddImpactMarkerAct: IAct
	{
		public string Code => Act.ADD_IMPACT_MARKER;

		public int NoFrame { get; set; }
		public DateTime Now { get; }

		public AddImpactMarkerAct(int noFrame, DateTime now)
		{
			NoFrame = noFrame;
			Now = now;
		}
	}
}
