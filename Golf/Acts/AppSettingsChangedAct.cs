/*
 * Act that carries the changed app settings under the code APP_SETTINGS_CHANGED.
 */
using BrisaVo.App.Acts;
using Golf.Apps;

namespace Golf.Acts
{
	internal struct AppSettingsChangedAct : IAct
	{
		public AppSetting AppSetting { get; }

		public string Code => "APP_SETTINGS_CHANGED";

		public AppSettingsChangedAct(AppSetting appSetting)
		{
			AppSetting = appSetting;
		}


	}
}
