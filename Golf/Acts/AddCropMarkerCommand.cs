/*
 * Command act that asks to add a crop marker with the given name; ToString joins the code and the
 * name.
 */
using BrisaVo.App.Acts;
using Golf.Bl.Acts;

namespace Golf.Acts
{
	public class AddCropMarkerCommand : IAct
	{
		public string Name { get; }

		public string Code { get; } = Act.ADD_CROP_MARKER;

		public AddCropMarkerCommand(string name)
		{
			Name = name;
		}

		public override string ToString() => Code + " " + Name;
	}
}
