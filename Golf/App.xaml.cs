/*
 * Starts the WPF client: the constructor reads the running assembly's file version and passes it
 * to dependency registration, then resolves the logger and dispatcher from that container. Startup
 * attaches the unhandled-error handler and then opens the start-up dialog, and the logger is
 * closed on exit or in that handler.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using BrisaVo.App;
using BrisaVo.App.Acts.Store;
using BrisaVo.App.Logs;
using Golf.Bl.Apps.Stores;
using Golf.Configs;
using Golf.Core;
using Golf.Views.StartUp;
using System.Windows;

namespace Golf
{
    public partial class App : Application
    {
        private readonly ILogger _logger;
        private readonly IDispatcher _dispatcher;
        public readonly string _appVersion;

        public App()
        {
            _appVersion = GetBuildVersion();
            DiGolfModule.RegisterApp(AppCurrentType.Windows, _appVersion);
            DiGolfModule.Register();
            DiGolfModule.RegisterInstances();

            // Resolved only after the three registration calls above have run.
            _logger = Di.Get<ILogger>();
            _dispatcher = Di.Get<IDispatcher>();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _logger.Close();
            base.OnExit(e);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Attached before the start-up dialog opens, so errors raised while it is shown reach
            // this handler too.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomainUnhandledException);

            var nav = Di.Get<IViewNavigator>();
            nav.ShowDialog<StartUpViewModel>();
        }

        private void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The as cast yields null when the thrown object is not an Exception.
            var ex = e.ExceptionObject as Exception;
            _logger.Error(ex,$"Unhandled exception. Termination:{e.IsTerminating}");

            _logger.Close();
        }

        private string GetBuildVersion()
        {
            var versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            // FileVersion is null if the file carries no version resource.
            return versionInfo.FileVersion;
        }
    }
}
