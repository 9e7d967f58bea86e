/*
 * Joins the program's services in the Di container. RegisterApp registers the kind of app that
 * runs, with its version; Register the type mappings of every layer (Bl, which chains Repo, Model,
 * App and Upload) and of the program; RegisterInstances the singletons: the logger first (the data
 * backup logs), the lower layers' instances, the store and its dispatcher, then the UI singletons
 * and the session player with its controller.
 */
using System.Linq;
using BrisaVo.App;
using BrisaVo.App.Acts.Store;
using BrisaVo.App.Configs;
using BrisaVo.App.Tools.Logs;
using Golf.Apps;
using Golf.Apps.Stores;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Configs;
using Golf.Bl.Sessions.Recording;
using Golf.Bl.Tools;
using Golf.Chart.Intervals;
using Golf.Core;
using Golf.Model.Io;
using Golf.Player;
using Golf.Tools;
using Golf.Tools.MessageDialogView;
using Golf.VideoSdk;
using Golf.VideoSdk.Playback;

namespace Golf.Configs
{
    public static class DiGolfModule
    {
        public static void RegisterApp(AppCurrentType type, string version)
        {
            var app = new IAppCurrent[]
            {
                new PitcherApp(), new GolfApp(), new BattersApp(), new GripApp(), new HarvesterStatistic(),
                new SensorGripGolf(), new SensorGripBaseball()
            }.First(x => x.Type == type);
            app.Version = version;
            Di.RegisterInstance(app);
        }

        public static void Register()
        {
            DiBlModule.Register();
            Di.Set<ISessionRecorder, SessionRecorder>();
            Di.Set<IChartAxisIntervalSplitter, ChartAxisIntervalSplitter>();
            Di.Set<ICamera, UsbCamera>();
            Di.Set<IVideoPlayer, VideoPlayer>();
        }

        public static void RegisterInstances()
        {
            RegisterServices();

            Di.RegisterInstance<IUiThread>(new UiThread());
            Di.RegisterInstance<IMessageDialog>(Di.Get<MessageDialog>());
            Di.RegisterInstance<IViewNavigator>(Di.Get<ViewNavigator>());
            Di.RegisterInstance<IShortCutHandler>(Di.Get<ShortCutHandler>());
            Di.RegisterInstance<IProgressRunner>(Di.Get<ProgressRunner>());
            Di.RegisterInstance<ISessionPlayer>(Di.Get<SessionPlayer>());
            Di.RegisterInstance(Di.Get<SessionController>());
        }

        /// <summary>
        /// The instances that hold no WPF type: the logger, the lower layers' instances, the store.
        /// </summary>
        internal static void RegisterServices()
        {
            DiAppConfig.RegisterLogger(new AppLogger(new FileLogAppender(Di.Get<IFolder>().GetFileLogPath())));
            DiBlModule.RegisterInstance();

            var store = Di.Get<AppStore>();
            Di.RegisterInstance<IAppStore>(store);
            Di.RegisterInstance(store.Dispatcher);
        }
    }
}
