/*
 * Act that carries the changed app settings under the code APP_SETTINGS_CHANGED.
 */
using Golf.Bl.Acts;
using BrisaVo.App.Acts;
using Golf.Apps;

namespace Golf.Acts
{
	internal struct AppSettingsChangedAct : IAct
	{
		public AppSetting AppSetting { get; }

		public string Code => Act.APP_SETTINGS_CHANGED;

		public AppSettingsChangedAct(AppSetting appSetting)
		{
			AppSetting = appSetting;
		}


	}
}
