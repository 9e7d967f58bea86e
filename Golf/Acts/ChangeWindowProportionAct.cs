/*
 * Act that reports a change in a window's proportion, naming the window by its title; ToString
 * prints the code and the title.
 */
using BrisaVo.App.Acts;
using Golf.Bl.Acts;

namespace Golf.Acts
{
	class ChangeWindowProportionAct: IAct
	{

		public string Code => Act.WINDOW_PROPORTION_CHANGED;

		public string WindowTitle { get; set; }

		public ChangeWindowProportionAct(string title)
		{
			WindowTitle = title;
		}

		public override string ToString() => Code + " t=" + WindowTitle;
	}
}
