/*
 * Act that carries the frame number and the time at which a top marker is added.
 */
using Golf.Bl.Acts;
using BrisaVo.App.Acts;
using System;
namespace Golf.Acts
{
	internal struct AddTopMarkerAct : IAct
	{
		public string Code => Act.ADD_TOP_MARKER;

		public int NoFrame { get; set; }
		public DateTime Now { get; }

		public AddTopMarkerAct(int noFrame, DateTime now)
		{
			NoFrame = noFrame;
			Now = now;
		}
	}
}
