/*
 * Act that announces changed video settings. The constructor reads the enabled flag and the camera
 * name once, so later changes to that settings object do not alter the act.
 */
using Golf.Bl.Acts;
using BrisaVo.App.Acts;
using Golf.Apps;

namespace Golf.Acts
{
	internal class VideoSettingsChangedAct : IAct
	{
		public string Code { get; } = Act.VIDEO_SETTINGS_CHANGED;

		public VideoSettingsChangedAct(AppSetting settings)
		{
			IsVideoEnabled = settings.IsVideoEnabled;
			CameraName = settings.CameraName;
		}

		public bool IsVideoEnabled { get; }
		public string CameraName { get; }

		public override string ToString() => $"{Code} name='{CameraName}' enabled={IsVideoEnabled}";
	}
}
