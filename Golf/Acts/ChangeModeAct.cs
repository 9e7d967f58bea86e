/*
 * Act that asks to switch to the given app mode; AppReducer stores the mode and may hide the
 * cropping tool.
 */
using Golf.Bl.Acts;
using Golf.Apps;
using BrisaVo.App.Acts;

namespace Golf.Acts
{
	internal struct ChangeModeAct : IAct
	{
		public string Code => Act.CHANGE_MODE;
		public AppMode Mode { get; set; }

		public ChangeModeAct(AppMode mode)
		{
			Mode = mode;
		}

		public override string ToString() => $"{Code} mode={Mode}";

	}
}
