/*
 * The main window's view model: it holds the main toolbar and, once the window is shown (the
 * navigator needs it as the main window), opens the panels and hands each panel's performer to the
 * session player, opens the session explorer at the side and switches to reviewing sessions. The
 * toolbar's Auto-mode restart runs once when the mode turns to Auto, not again for the acts it
 * dispatches itself; "change player" picks another student.
 */
using BrisaVo.App;
using BrisaVo.App.Acts.Store;
using Golf.Acts;
using Golf.Apps;
using Golf.Bl.Apps.States;
using Golf.Bl.Apps.Stores;
using Golf.ChildViews;
using Golf.Core;
using Golf.Player;
using Golf.Player._2D;
using Golf.Player.Score;
using Golf.Player.SensorGripBaseballView;
using Golf.Player.TrackBar;
using Golf.Player.Video;
using Golf.Tools;
using Golf.Views.SelectStudent;
using Golf.Views.SessionExplorer;

namespace Golf.Shell
{
    public class ShellViewModel : BaseViewModel
    {
        private AppMode _lastMode;
        private bool _isRestarting;

        public ShellViewModel()
        {
            if (InDesignMode()) return;

            MainToolbar = new MainToolbarViewModel();
            MainToolbar.OnStartListenToChange += RestartOnAuto;
            MainToolbar.OnChangePlayer += ChangePlayer;
            Loaded = new Command(ShowPanels);
        }

        public MainToolbarViewModel MainToolbar { get; }

        private void ShowPanels()
        {
            var navigator = Di.Get<IViewNavigator>();
            var player = Di.Get<ISessionPlayer>();

            player.AddPainter(new VideoPlayerPerformer(navigator.ShowChild("VIDEO", ChildViewProportion.Normal, 1)));
            player.AddPainter(new TrackBarPlayerPerformer(navigator.ShowChild("", ChildViewProportion.Bottom, 0, true)));
            player.AddPainter(new ChartPlayerPerformer(navigator.ShowChild("CHART (N)", ChildViewProportion.Big, 0)));
            player.AddPainter(new Performer2D(navigator.ShowChild("2D", ChildViewProportion.Normal, 0)));
            var score = navigator.ShowChild("SCORE", ChildViewProportion.Small, 0);
            player.AddPainter(Di.Get<IAppCurrent>().Type == AppCurrentType.SensorGripBaseball
                ? (IPlayerPerformer)new SensorGripBaseballPlayerPerformer(score)
                : new ScorePlayerPerformer(score));

            navigator.ShowChild<SessionExplorerViewModel>("SESSIONS", ChildViewProportion.Side, 0);
            Di.Get<IDispatcher>().Dispatch(new ChangeModeAct(AppMode.SessionsExplorer));
        }

        private void RestartOnAuto(AppState state, System.Action restart)
        {
            var isNewMode = state.Mode != _lastMode;
            _lastMode = state.Mode;
            if (_isRestarting || !isNewMode)
                return;

            _isRestarting = true;
            try
            {
                restart();
            }
            finally
            {
                _isRestarting = false;
            }
        }

        private void ChangePlayer()
        {
            var navigator = (IViewNavigatorDialogExtension)Di.Get<IViewNavigator>();
            navigator.ShowDialog<SelectStudentViewModel>(null,
                _ => Di.Get<IDispatcher>().Dispatch(new ChangeModeAct(AppMode.SessionsExplorer)));
        }
    }
}
