/*
 * Registers this layer's dependencies by delegating to the repository and upload modules.
 * RegisterInstance also resolves LicenceInfo from Di after those instances exist and registers it
 * as ILicenceInfo.
 */
using Golf.Bl.Tools;
using Golf.Model.Tools;
using Golf.Repo.Configs;
using Golf.Upload.Configs;
using BrisaVo.App;

namespace Golf.Bl.Configs
{
    public static class DiBlModule
    {
        public static void Register()
        {
            DiRepoModule.Register();
            DiGolfUploadModule.Register();
        }

        public static void RegisterInstance()
        {
            DiRepoModule.RegisterInstance();
            DiGolfUploadModule.RegisterInstance();
            Di.RegisterInstance<ILicenceInfo>(Di.Get<LicenceInfo>());
        }
    }
}
