/*
 * Act that asks for a crop in either copy mode or crop mode; IsCropMode is always the opposite of
 * IsCopyMode.
 */
using Golf.Bl.Acts;
using BrisaVo.App.Acts;

namespace Golf.Acts
{
	public class CropAct : IAct
	{
		public string Code => Act.CROP;

		public bool IsCopyMode { get; }
		public bool IsCropMode => !IsCopyMode;

		public CropAct(bool isCopyMode)
		{
			IsCopyMode = isCopyMode;
		}

		public override string ToString() => $"{Code} isCopy={IsCopyMode}";
	}
}
