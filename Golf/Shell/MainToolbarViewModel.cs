/*
 * Drives the main toolbar from a central app store. Each button gets a command that dispatches an
 * act, or a predefined act constant, through the store's dispatcher. A state listener then
 * recomputes every button's selection, visibility and enabled flag from each new AppState. A
 * separate store command refreshes the shown player and team names when a student is selected.
 * Mode buttons for Manual, Auto, Review and Calibration run through an injectable executor, while
 * the other buttons dispatch directly.
 */
using Golf.Acts;
using Golf.Apps;
using Golf.Bl.Acts;
using Golf.Bl.Apps.States;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Devices;
using Golf.Core;
using Golf.Extensions;
using Golf.Model.Configs;
using Golf.Player;
using Golf.Repo.Students;
using BrisaVo.App;
using BrisaVo.App.Acts;
using BrisaVo.App.Acts.Store;
using System;
using System.Windows;
using System.Windows.Input;

namespace Golf.Shell
{
    public class MainToolbarViewModel : BaseViewModel
    {
        private bool _isDeviceConnected;
        private int _playbackSpeed;
        
        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check. The
        /// Action passed here holds the Auto re-dispatch step, and only runs if a subscriber
        /// invokes it.
        /// </summary>
        public event Action<AppState, Action> OnStartListenToChange = (_, __) => { };
        public event Action<AppState> OnFinishListenToChange = (_) => { };
        public event Action OnChangePlayer = () => { };

        /// <summary>
        /// The executor receives the dispatch as an Action and decides when, or whether, to run it.
        /// When no executor is given, the dispatch runs at once.
        /// </summary>
        public MainToolbarViewModel(Action<Action> changeModeExecutor = null)
        {
            // In the designer the constructor returns here, so every button property stays null
            // and no store subscription is made.
            if (InDesignMode()) return;
            var executeModeChange = changeModeExecutor ?? ((a) => { a(); });

            ManualMode = new ToolbarTextButtonProps
            {
                Command = new Command(() => {
                    // The lambda reads _dispatcher when the button is clicked, not when it is
                    // built, so assigning the dispatcher further down is fine as long as clicks
                    // come after construction.
                    executeModeChange(() => {
                        _dispatcher.Dispatch(new ChangeModeAct(AppMode.Manual));
                    });
                })
            };
            AutoMode = new ToolbarTextButtonProps
            {
                Command = new Command(() => {
                    executeModeChange(() => {
                        _dispatcher.Dispatch(new ChangeModeAct(AppMode.Auto));
                    });
                })
            };
            ReviewMode = new ToolbarTextButtonProps
            {
                Command = new Command(() => {
                    executeModeChange(() => {
                        _dispatcher.Dispatch(new ChangeModeAct(AppMode.Review));
                    });
                })
            };
            CalibrationMode = new ToolbarTextButtonProps
            {
                Command = new Command(() => {
                    executeModeChange(() => {
                        _dispatcher.Dispatch(new ChangeModeAct(AppMode.Calibration));
                    });
                })
            };
            // Live mode passes its act straight to Command, so it skips the mode-change executor.
            LiveMode = new ToolbarTextButtonProps
            {
                Command = new Command(new ChangeModeAct(AppMode.LiveDevice))
            };
            ChangePlayerMode = new ToolbarTextButtonProps
            {
                Command = new Command(() => { OnChangePlayer(); })
            };

            // The CropAct flag is the only thing that separates Crop (false) from Copy (true).
            Crop = new ToolbarTextButtonProps {  Command = new Command(new CropAct(false)) 
            };

            Copy = new ToolbarTextButtonProps { Command = new Command(new CropAct(true))
            };

            StartRecording = new ImageButtonProps { Command = new Command(Act.START_RECORDING) };

            ReplayBack = new ImageButtonProps {
                Command = new Command(new StartReplayAct(isReplayForward: false, isReplayLoop: false))
            };

            ReplayForward = new ImageButtonProps {
                Command = new Command(new StartReplayAct(isReplayForward: true, isReplayLoop: false))
            };

            Stop = new ImageButtonProps { Command = new Command(Act.STOP_PLAYER) };

            // Recording has no command. It is an indicator whose visibility ListenToChanges ties
            // to state.IsRecording.
            Recording = new ImageButtonProps { };

            FrameNext = new ImageButtonProps { Command = new Command(Act.DRAW_NEXT) };

            FramePrev = new ImageButtonProps { Command = new Command(Act.DRAW_PREV) };

            Settings = new ImageButtonProps { Command = new Command(Act.SHOW_APP_SETTINGS) };

            FlipVertically = new ImageButtonProps
            {
                Command = new Command(Act.FLIP_BOARD_VERTICALLY),
            };

            FlipHorizontally = new ImageButtonProps
            {
                Command = new Command(Act.FLIP_BOARD_HORIZONTALLY),
            };

            // ChangeSpeed takes the command parameter, which ChangeSpeedAct unboxes as an int.
            ChangeSpeed = new Command(ChangeSpeedAct);
            UpdateActiveDevice = new Command(UpdateActiveDeviceAct);

            // The state listener is registered before _dispatcher is assigned on the line further
            // down.
            IAppStore store = Di.Get<IAppStore>();
            store.SubscribeStateListener(ListenToChanges);

            store.SubscribeCommand("STUDENT_SELECTED", StudentSelected);

            // The initial name comes from the student matching GolfConfig.App.CurrentStudentId.
            // UpdateStudentName reads that student's fields directly, so the lookup must return
            // one.
            var student = Di.Get<Golf.Repo.Students.IStudentRepository>()
                .Get(s => s.Id == GolfConfig.App.CurrentStudentId);

            _dispatcher = store.Dispatcher;
            UpdateStudentName(student);
        }

        public ICommand UpdateActiveDevice { get; set; }
        private void UpdateActiveDeviceAct()
        {
            // Defers to the LiveDevice singleton. Nothing is dispatched to the store here.
            LiveDevice.Instance.UpdateDevice();
        }

        public ToolbarTextButtonProps ManualMode { get; set; }

        public ToolbarTextButtonProps AutoMode { get; set; }
        
        public ToolbarTextButtonProps ReviewMode { get; set; }
        public ToolbarTextButtonProps CalibrationMode { get; set; }
        
        public ToolbarTextButtonProps LiveMode { get; set; }
        public ToolbarTextButtonProps ChangePlayerMode { get; set; }

        public ToolbarTextButtonProps Crop { get; set; }
        public ToolbarTextButtonProps Copy { get; set; }

        public ImageButtonProps StartRecording { get; set; }
        public ImageButtonProps ReplayBack { get; set; }
        public ImageButtonProps ReplayForward { get; set; }
        public ImageButtonProps FrameNext { get; set; }
        public ImageButtonProps FramePrev { get; set; }
        public ImageButtonProps Stop { get; set; }

        public ImageButtonProps Recording { get; set; }
        public ImageButtonProps Settings { get; set; }
        public ImageButtonProps FlipVertically { get; set; }
        public ImageButtonProps FlipHorizontally { get; set; }

        private string _playerName;
        private string _teamName;

        public string TeamName
        {
            get { return _teamName; }
            set { SetProperty(ref _teamName, value); }
        }
        public string PlayerName
        {
            get { return _playerName; }
            set { SetProperty(ref _playerName, value); }
        }

        public bool IsDeviceConnected
        {
            get { return _isDeviceConnected; }
            set { SetProperty(ref _isDeviceConnected, value); }
        }

        public int PlaybackSpeed
        {
            get { return _playbackSpeed; }
            set { SetProperty(ref _playbackSpeed, value); }
        }

        private Visibility _playbackSpeedVisibility;

        public Visibility PlaybackSpeedVisibility
        {
            get { return _playbackSpeedVisibility; }
            set { SetProperty(ref _playbackSpeedVisibility, value); }
        }

        public ICommand ChangeSpeed { get; set; }

        private readonly IDispatcher _dispatcher;

        private void UpdateStudentName(Golf.Model.Student student)
        {
            // For example, "Ann" with last name "Lee" gives "Ann L.". An empty or null last name
            // gives "Ann " with a trailing space.
            this.PlayerName = student.FirstName + " " +
                (string.IsNullOrEmpty(student.LastName) ? "" : student.LastName[0].ToString() + ".");

            this.TeamName = student.Team;
        }

        /// <summary>
        /// Runs for each state the store publishes and rewrites all derived button flags, so the
        /// toolbar always mirrors the latest state.
        /// </summary>
        private void ListenToChanges(AppState state)
        {
            this.OnStartListenToChange(state, () => {
                // In Auto mode the callback dispatches LiveDevice and then Auto. This order leaves
                // Auto and re-enters it, with the store ending in Auto.
                if (state.Mode == AppMode.Auto)
                {
                    _dispatcher.Dispatch(new ChangeModeAct(AppMode.LiveDevice));
                    _dispatcher.Dispatch(new ChangeModeAct(AppMode.Auto));
                }
            });

            bool isManual = state.Mode == AppMode.Manual;
            bool isReview = state.Mode == AppMode.Review;

            bool isCalibration = state.Mode == AppMode.Calibration;

            this.ReviewMode.IsSelected = isReview;

            this.LiveMode.IsSelected = state.Mode == AppMode.LiveDevice;
            // Live, Auto, Manual and Calibration are enabled only while a device is connected.
            // Review's enabled flag and ChangePlayerMode are never touched here.
            this.LiveMode.IsEnabled = state.IsDeviceConnected;

            this.StartRecording.Visibility = isManual.ToVisibility();
            // Recording can start only in Manual mode, with a connected device and an idle player.
            this.StartRecording.IsEnabled = state.IsDeviceConnected && state.IsPlayerIdle;

            this.Recording.Visibility = state.IsRecording.ToVisibility();
            this.IsDeviceConnected = state.IsDeviceConnected;
            this.AutoMode.IsSelected = state.Mode == AppMode.Auto;

            this.AutoMode.IsEnabled = state.IsDeviceConnected;
            this.ManualMode.IsSelected = isManual;

            this.ManualMode.IsEnabled = state.IsDeviceConnected;
            this.CalibrationMode.IsSelected = isCalibration;
            this.CalibrationMode.IsEnabled = state.IsDeviceConnected;

            this.Copy.Visibility = state.IsCroppingToolVisible.ToVisibility();
            this.Crop.Visibility = state.IsCroppingToolVisible.ToVisibility();

            this.ReplayForward.Visibility = isReview.ToVisibility();
            // The four playback buttons share one rule: visible only in Review, enabled only when
            // the player is idle and a session is present.
            this.ReplayForward.IsEnabled = state.IsPlayerIdle && state.Session.IsPresent;

            this.ReplayBack.Visibility = isReview.ToVisibility();
            this.ReplayBack.IsEnabled = state.IsPlayerIdle && state.Session.IsPresent;

            this.FrameNext.Visibility = isReview.ToVisibility();
            this.FrameNext.IsEnabled = state.IsPlayerIdle && state.Session.IsPresent;

            this.FramePrev.Visibility = isReview.ToVisibility();
            this.FramePrev.IsEnabled = state.IsPlayerIdle && state.Session.IsPresent;

            // Settings are locked while the player is busy, such as during recording or replay.
            this.Settings.IsEnabled = state.IsPlayerIdle;

            this.Stop.Visibility = (isManual || isReview).ToVisibility();
            // Stop shows in Manual or Review, but it is enabled only while something is running,
            // either a recording or a replay.
            this.Stop.IsEnabled = state.IsRecording || state.IsReplaying;



            this.PlaybackSpeed = state.ReplaySpeed;
            // The speed control mirrors state.ReplaySpeed and is shown only in Review, matching
            // the replay buttons.
            this.PlaybackSpeedVisibility = isReview.ToVisibility();
        }

        private void StudentSelected(IAct a)
        {
            // The cast expects the act registered for "STUDENT_SELECTED" to be a
            // StudentSelectedAct. Any other act type throws InvalidCastException.
            var student = ((StudentSelectedAct)a).Student; 
            UpdateStudentName(student);
        }

        private void ChangeSpeedAct(object args)
        {
            // The unboxing cast needs a boxed int. A string parameter such as "2" throws
            // InvalidCastException rather than being parsed.
            this._dispatcher.Dispatch(new ChangeReplaySpeedAct((int)args));
        }
    }
}
