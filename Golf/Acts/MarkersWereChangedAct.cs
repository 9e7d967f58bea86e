/*
 * Act that carries the marker list after a change; the list is passed by reference, so later edits
 * to it show through.
 */
using Golf.Bl.Acts;
using Golf.Model;
using BrisaVo.App.Acts;
using System.Collections.Generic;

namespace Golf.Acts
{
	internal struct MarkersWereChangedAct : IAct
	{
		public string Code => Act.MARKER_WERE_CHANGED;

		public IList<Marker> Markers { get; set; }


		public MarkersWereChangedAct(IList<Marker> markers)
		{
			Markers = markers;
		}




	}
}
