/*
 * Pairs each upload interface with its implementing class through Di.Set, and passes one
 * MachineInfo taken from Di.Get to Di.RegisterInstance as the IMachineInfo.
 */
using Golf.Upload.Tools;
using BrisaVo.App;

namespace Golf.Upload.Configs
{
	public class DiGolfUploadModule
	{
		public static void Register()
		{
			Di.Set<IUploadTracker, UploadTracker>();
			Di.Set<ISessionTransferrer, SessionTransferer>();
			Di.Set<IUploadHttpTool, UploadHttpTool>();
			Di.Set<IUploadMonitor, UploadMonitor>();

		}

		public static void RegisterInstance()
		{
			Di.RegisterInstance<IMachineInfo>(Di.Get<MachineInfo>());
		}
	}
}
