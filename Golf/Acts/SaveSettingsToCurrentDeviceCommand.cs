/*
 * Command act that carries a callback for saving settings to the current device; the callback
 * receives the device to update.
 */
using Golf.Bl.Acts;
using BrisaVo.App.Acts;
using BrisaVo.App.Devices;
using System;


namespace Golf.Acts
{
	internal struct SaveSettingsToCurrentDeviceCommand : IAct
	{
		public string Code => Act.SAVE_SETTINGS_TO_CURRENT_DEVICE;
		public Action<IMexDevice> UpdateDevice { get; }

		public SaveSettingsToCurrentDeviceCommand(Action<IMexDevice> updateDevice)
		{
			UpdateDevice = updateDevice;
		}
	}
}
