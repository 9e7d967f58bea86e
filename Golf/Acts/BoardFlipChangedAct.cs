/*
 * Act that reports the board's horizontal and vertical flip settings; ToString shows both, for
 * example BOARD_FLIP_CHANGED flip=True flipV=False.
 */
using Golf.Bl.Acts;
using BrisaVo.App.Acts;

namespace Golf.Acts
{
	public class BoardFlipChangedAct : IAct
	{
		public bool Flip { get; }
		public bool FlipVertical { get; }
		public string Code { get; } = Act.BOARD_FLIP_CHANGED;

		public BoardFlipChangedAct(bool flip, bool verticalFlip)
		{
			Flip = flip;
			FlipVertical = verticalFlip;
		}

		public override string ToString() => $"{Code} flip={Flip} flipV={FlipVertical}";
	}
}
