/*
 * Connects application-level commands from the app store to handler methods. The constructor
 * subscribes each command code and registers the session player with the session controller. Only
 * then does it resolve the navigator and the UI thread that the app-settings handler uses. The
 * app-closing command is passed on to the session controller with the close action carried by the
 * act. Saving settings hands the current live device to the command object itself.
 */
using Golf.Acts;
using Golf.Bl.Acts;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Devices;
using Golf.Bl.Tools;
using Golf.Core;
using Golf.Player;
using Golf.Views.AppSettings;
using JetBrains.Annotations;
using BrisaVo.App;
using BrisaVo.App.Acts;
using BrisaVo.App.Devices;
using BrisaVo.SDK.Devices;

namespace Golf.Apps
{
    public class AppController
    {
        [NotNull]
        private readonly IViewNavigator _viewNavigator;

        [NotNull]
        private readonly IUiThread _uiThread;

        public AppController(ISessionPlayer player)
        {
            // The session controller is resolved once and captured by the APPCLOSING lambda below,
            // so closing goes to this same instance.
            var controller = Di.Get<SessionController>();

            var store = Di.Get<IAppStore>();
            store.SubscribeCommand(Act.SHOW_FORM, showForm);
            store.SubscribeCommand(Act.SAVE_SETTINGS_TO_CURRENT_DEVICE, saveSettingsToCurrentDevice);
            store.SubscribeCommand(Act.SHOW_PORT_SETTINGS, showPortSettings);
            store.SubscribeCommand(Act.SHOW_DEVELOPER_SETTINGS, showDeveloperSettings);
            store.SubscribeCommand(Act.SHOW_SESSION_PROPERTY_GRID, showSessionPropertyGrid);
            store.SubscribeCommand(Act.SHOW_PLAYER_SETTINGS, showSessionPlayerSettings);
            store.SubscribeCommand(Act.SHOW_APP_SETTINGS, showAppSettings);
            // The act is cast to AppClosingAct, so this subscription expects only that act type
            // for APPCLOSING.
            store.SubscribeCommand(Act.APPCLOSING, (act) => { controller.SessionClosing(((AppClosingAct)act).CloseAction); });

            controller.Register(player);
            _viewNavigator = Di.Get<IViewNavigator>();
            _uiThread = Di.Get<IUiThread>();
        }

        /// <summary>
        /// The dialog is opened inside _uiThread.Execute, so the view work goes through the UI
        /// thread wrapper rather than running directly on the caller's thread.
        /// </summary>
        private void showAppSettings(IAct act)
        {
            _uiThread.Execute(() =>
            {
                _viewNavigator.ShowDialog<AppSettingsViewModel>();
            });

        }

        private void showSessionPlayerSettings(IAct act)
        {

        }

        private void showSessionPropertyGrid(IAct act)
        {
        }

        private void showDeveloperSettings(IAct act)
        {
        }

        private void showPortSettings(IAct act)
        {
        }

        private void showForm(IAct act)
        {
        }

        /// <summary>
        /// The act is cast to SaveSettingsToCurrentDeviceCommand. The command applies its own
        /// settings to whatever device LiveDevice.Instance.Current holds at that moment.
        /// </summary>
        private void saveSettingsToCurrentDevice(IAct act)
        {
            var command = (SaveSettingsToCurrentDeviceCommand)act;
            command.UpdateDevice(LiveDevice.Instance.Current);
        }

    }
}
