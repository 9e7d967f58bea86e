/*
 * Registers the app-level services first, then maps the folder and swing-analyzer interfaces to
 * their implementations. RegisterInstance separately supplies one shared Env instance.
 */
using BrisaVo.App;
using BrisaVo.App.Configs;
using Golf.Model.Analytics;
using Golf.Model.Io;

namespace Golf.Model.Configs
{
    public class DiModelConfig
    {
        public static void Register()
        {
            DiAppConfig.Register();

            Di.Set<IFolder, Folder>();
            Di.Set<ISwingAnalyzer, SwingAnalyzer>();
        }

        public static void RegisterInstance()
        {
            Di.RegisterInstance<IEnv>(new Env());
        }
    }
}
