/*
 * Act that reports which numbered marker key was pressed and when it was pressed.
 */
using Golf.Bl.Acts;
using BrisaVo.App.Acts;
using System;

namespace Golf.Acts
{
	internal struct MarkerKeyPressedAct : IAct
	{
		public string Code => Act.MARKER_KEY_PRESSED;

		public int No { get; set; }
		public DateTime Now { get; }

		public MarkerKeyPressedAct(int no, DateTime now)
		{
			No = no;
			Now = now;
		}

	}
}
