using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using BrisaVo.App;
using BrisaVo.App.Acts;
using BrisaVo.App.Acts.Store;
using BrisaVo.SDK.Devices;
using Golf.Acts;
using Golf.Apps;
using Golf.Bl.Acts;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Player;
using Golf.Bl.Sessions;
using Golf.Bl.Tools;
using Golf.Model;
using Golf.Model.Configs;
using Golf.Model.Sessions;
using Golf.Player;
using Golf.Repo.Markers;
using Golf.Repo.Sessions;
using Golf.Repo.Students;
using Xunit;

namespace Golf.Tests
{
    /// <summary>
    /// Sessions through SessionController and SessionPlayer as the program joins them (DiGolfModule, AppController), with
    /// the acts that the toolbar, keys and panels dispatch, on the stand-in board fed a frames file whose frame k has k + 1
    /// in every cell, or nothing in the last frames of the file when the test asks for low pressure. The UI thread is the
    /// calling one (WPF is Windows-only).
    /// </summary>
    [Collection("Di")]
    public class SessionTests : IDisposable
    {
        const int FRAMES = 100;
        SessionPlayer _player;
        IDispatcher _acts;

        class CallingThread : IUiThread
        {
            public void Execute(Action action) => action();
        }

        void Start(int lowFrames = 0)
        {
            StartTests.Prepare(Repo.TempDir(), SessionRepoTests.FrameLines(FRAMES, (k, x, y) => k < FRAMES - lowFrames ? k + 1 : 0));
            StartTests.Start();
            Di.RegisterInstance<IUiThread>(new CallingThread());
            _player = Di.Get<SessionPlayer>();
            Di.RegisterInstance<ISessionPlayer>(_player);
            // As DiGolfModule.RegisterInstances and AppController do, with a controller of this test's store; the
            // player is handed to it again as it may be.
            Di.Set<SessionController, SessionController>();
            Di.RegisterInstance(Di.Get<SessionController>());
            Di.Get<SessionController>().Register(_player);
            Di.Get<SessionController>().Register(_player);
            _acts = Di.Get<IDispatcher>();
        }

        public void Dispose()
        {
            _player?.Stop();
            Environment.SetEnvironmentVariable(FramesFileBoard.FRAMES_VARIABLE, null);
        }

        static void Until(Func<bool> condition, int ms = 5000) => Assert.True(SpinWait.SpinUntil(condition, ms));

        static ISessionRepository Sessions => Di.Get<ISessionRepository>();
        static IList<SessionRecord> Records() => Sessions.Load(r => true);
        /// <summary>A cell of each frame as the board gave it (a recording shows its frames calibrated).</summary>
        static int[] Cells(ISession s) => Enumerable.Range(0, s.FramesCount).Select(i => (int) (s.DataRaw ?? s.Data).GetFrame(i).Get(3, 4)).ToArray();

        /// <summary>
        /// The mode changed as the toolbar does; a recording is waited for until the board's frames reach it.
        /// </summary>
        void Mode(AppMode mode)
        {
            _acts.Dispatch(new ChangeModeAct(mode));
            if (_player.Status == PlayerStatus.Recording)
                Until(() => _player.GetSession().FramesCount > 0);
        }

        /// <summary>A manual recording of 30 frames or more, stopped (and so saved).</summary>
        ISession Record()
        {
            Mode(AppMode.Manual);
            _acts.Dispatch(Act.START_RECORDING);
            var recording = _player.GetSession();
            Until(() => recording.FramesCount >= 30);
            _acts.Dispatch(Act.STOP_PLAYER);
            return recording;
        }

        /// <summary>
        /// A saved recording loaded as the session explorer does, after the board was shown with a marker selected.
        /// </summary>
        ISession LoadRecorded()
        {
            Start();
            Record();
            var saved = Sessions.Get(Records().Single().Id);
            Mode(AppMode.LiveDevice);
            Mode(AppMode.SessionsExplorer);
            GolfConfig.App.SelectedMarkerId = "a marker of the session shown before";
            _acts.Dispatch(new SessionWasLoadedAct(saved));
            Assert.Same(saved, _player.GetSession());
            return saved;
        }

        void Seek(int frameNo) => _acts.Dispatch(new ChangeCurrentFrameAct(frameNo));

        [Fact]
        public void LiveViewStartsAndFollowsTheBoard()
        {
            Start();
            Mode(AppMode.LiveDevice);
            var live = _player.GetSession();
            Until(() => live.FramesCount > 20 && _player.CurrentFrameNo >= live.FramesCount - 3);
            Assert.True(live.IsLive && Di.Get<IAppStore>().GetState().IsLiveRecording);
            Assert.Equal(Cells(live)[0] % FRAMES + 1, Cells(live)[1]);
        }

        [Fact]
        public void AManualRecordingStartsOnRequestAndIsSavedWithTheFramesFedWhenStopped()
        {
            Start();
            Mode(AppMode.Manual);
            Assert.Equal(PlayerStatus.Stopped, _player.Status);

            var recording = Record();
            Assert.Equal(PlayerStatus.Stopped, _player.Status);
            var saved = Sessions.Get(Records().Single().Id);
            Assert.Equal(recording.FramesCount, saved.FramesCount);
            var first = Cells(saved)[0] - 1;
            Assert.Equal(Enumerable.Range(first, saved.FramesCount).Select(k => k % FRAMES + 1), Cells(saved));
        }

        [Fact]
        public void AutoModeStopsOnLowPressureSavesAndThenReplaysTheSessionOverAndOver()
        {
            Start(lowFrames: 40);
            // The test host holds pool threads waiting; the recording starts as promptly as in the program's own process.
            ThreadPool.SetMinThreads(16, 16);
            // Auto clicked as the pressure on the board rises, going as the toolbar and the shell join the click: the
            // shell's restart (live view, then Auto) runs among the state listeners, before the controller's own turn.
            Mode(AppMode.LiveDevice);
            var live = _player.GetSession();
            Until(() => Cells(live).Last() is > 0 and < 5);
            foreach (var mode in new[] { AppMode.LiveDevice, AppMode.Auto, AppMode.Auto })
                _acts.Dispatch(new ChangeModeAct(mode));
            var recording = _player.GetSession();
            // Saved, the session is opened.
            Until(() => Di.Get<IAppStore>().GetState().Mode == AppMode.Review);

            var saved = Sessions.Get(Records().Single().Id);
            Assert.Equal(recording.FramesCount, saved.FramesCount);
            // The board's frames, each once and in order, from its rise on.
            Assert.Equal(Enumerable.Range(0, saved.FramesCount).Select(i => i * 10.0),
                Enumerable.Range(0, saved.FramesCount).Select(i => (saved.GetFrameInfo(i).TimeStamp - saved.GetFrameInfo(0).TimeStamp).TotalMilliseconds));
            Assert.InRange(Cells(saved)[0], 1, 45);
            Assert.All(Cells(saved).TakeLast(6), cell => Assert.Equal(0, cell));

            // Round and round: from the last frame on to the first ones after a frame's gap, not the session's length.
            Until(() => _player.Status == PlayerStatus.Playing && _player.CurrentFrameNo is > 2 and < 10, 8000);
            Until(() => _player.CurrentFrameNo >= saved.FramesCount - 4);
            Until(() => _player.CurrentFrameNo is > 2 and < 10, (int) (saved.GetDurationInSec() * 900));
            Assert.Equal(PlayerStatus.Playing, _player.Status);
        }

        [Fact]
        public void ASavedSessionLoadsAndReplaysToItsEndAtTheChosenSpeed()
        {
            var saved = LoadRecorded();
            _acts.Dispatch(new ChangeReplaySpeedAct(PlaybackSpeed.QuarterSpeed));
            var watch = Stopwatch.StartNew();
            _acts.Dispatch(new StartReplayAct(true));
            // The replay runs on after the act's dispatch has returned.
            Assert.Equal(PlayerStatus.Playing, _player.Status);

            Until(() => _player.Status == PlayerStatus.Stopped);
            Assert.Equal(saved.FramesCount - 1, _player.CurrentFrameNo);
            Assert.InRange(watch.Elapsed.TotalSeconds, 0.9 * 4 * saved.GetDurationInSec(), 5);
        }

        [Fact]
        public void MarkersByKeyLandOnTheCurrentFrameAndAreSavedWithTheSession()
        {
            var saved = LoadRecorded();
            Seek(12);
            _acts.Dispatch(new MarkerKeyPressedAct(1, DateTime.Now));

            // During a replay a key, or Return with the first label, marks the frame shown, whatever the time of the press.
            _acts.Dispatch(new ChangeReplaySpeedAct(PlaybackSpeed.EighthSpeed));
            _acts.Dispatch(new StartReplayAct(true));
            var shown = new List<int>();
            foreach (var key in new IAct[] { new MarkerKeyPressedAct(2, DateTime.Now), new AddNextMarkerCommand(DateTime.Now) })
            {
                Until(() => _player.CurrentFrameNo >= 20 + 4 * shown.Count);
                shown.Add(_player.CurrentFrameNo);
                _acts.Dispatch(key);
            }
            _acts.Dispatch(Act.STOP_PLAYER);

            var markers = Sessions.Get(saved.Id).Markers.OrderBy(m => m.FrameNo).ToList();
            Assert.Equal(new[] { "Wind-up", "Stride", "Other" }, markers.Select(m => m.Label.Name));
            Assert.Equal(12, markers[0].FrameNo);
            Assert.InRange(markers[1].FrameNo, shown[0], shown[0] + 1);
            Assert.InRange(markers[2].FrameNo, shown[1], shown[1] + 1);
        }

        [Fact]
        public void CropAndCopyKeepExactlyTheFramesBetweenTheCropMarkers()
        {
            var saved = LoadRecorded();
            var frames = Cells(saved);
            var cropped = new List<ISession>();
            Di.Get<IAppStore>().SubscribeCommand(Act.SESSION_WAS_CROPPED, a => cropped.Add(((SessionWasCropped) a).Session));
            Seek(5);
            _acts.Dispatch(new AddCropMarkerCommand(MarkerLabel.StartCrop));
            Seek(8);
            _acts.Dispatch(new MarkerKeyPressedAct(1, DateTime.Now));
            Seek(15);
            _acts.Dispatch(new AddCropMarkerCommand(MarkerLabel.FinishCrop));
            Assert.True(Di.Get<IAppStore>().GetState().IsCroppingToolVisible);

            _acts.Dispatch(new CropAct(true));
            var copy = Sessions.Get(cropped.Single().Id);
            Assert.Equal(frames[5..16], Cells(copy));
            Assert.Equal(3, copy.Markers.Single().FrameNo);
            Assert.Equal(frames, Cells(Sessions.Get(saved.Id)));

            _acts.Dispatch(new CropAct(false));
            Assert.Equal(saved.Id, cropped.Last().Id);
            Assert.Equal(frames[5..16], Cells(Sessions.Get(saved.Id)));
            Assert.Equal(2, Records().Count);
            Assert.False(Di.Get<IAppStore>().GetState().IsCroppingToolVisible);
        }

        [Fact]
        public void ClosingSavesARecordingInProgressAndThenCloses()
        {
            Start();
            Mode(AppMode.Manual);
            _acts.Dispatch(Act.START_RECORDING);
            var recording = _player.GetSession();
            Until(() => recording.FramesCount > 10);

            var closed = false;
            Di.Get<SessionController>().SessionClosing(() => closed = true);
            Assert.True(closed);
            Assert.Equal(PlayerStatus.Stopped, _player.Status);
            Assert.Equal(recording.FramesCount, Sessions.Get(Records().Single().Id).FramesCount);
        }

        /// <summary>Frame steps and seeks (trackbar, chart), replay back and round, flipping the board.</summary>
        [Fact]
        public void TheLoadedSessionIsSteppedSeekedReplayedBackAndRoundAndFlipped()
        {
            var saved = LoadRecorded();
            Seek(10);
            _acts.Dispatch(Act.DRAW_NEXT);
            Assert.Equal(11, _player.CurrentFrameNo);
            _acts.Dispatch(Act.DRAW_PREV);
            _acts.Dispatch(Act.DRAW_PREV);
            Assert.Equal(9, _player.CurrentFrameNo);

            _acts.Dispatch(new StartReplayAct(false));
            Until(() => _player.Status == PlayerStatus.Stopped);
            Assert.Equal(0, _player.CurrentFrameNo);

            _acts.Dispatch(new ChangeReplaySpeedAct(PlaybackSpeed.QuarterSpeed));
            _acts.Dispatch(new StartReplayAct(true, true));
            Until(() => _player.CurrentFrameNo > saved.FramesCount - 5);
            Until(() => _player.CurrentFrameNo < 5);
            Seek(20);
            Assert.InRange(_player.CurrentFrameNo, 20, 21);
            Assert.Equal(PlayerStatus.Playing, _player.Status);
            _acts.Dispatch(Act.STOP_PLAYER);
            Assert.Single(Records());

            _acts.Dispatch(Act.FLIP_BOARD_HORIZONTALLY);
            Assert.True(saved.Device.SettingsPack.DrawPrefs2D.Flip);
            _acts.Dispatch(Act.FLIP_BOARD_VERTICALLY);
            Assert.Equal((false, 180), (saved.Device.SettingsPack.DrawPrefs2D.Flip, saved.Device.SettingsPack.DrawPrefs2D.RotateDegree));
            Assert.True(AppSetting.Create().BoardFlipHorizontal && AppSetting.Create().BoardFlipVertical);
        }

        /// <summary>The toolbar's Stop and then Replay back, clicked as the replay runs.</summary>
        [Fact]
        public void AReplayStoppedAndStartedBackAtOnceRunsBackToTheFirstFrame()
        {
            LoadRecorded();
            _acts.Dispatch(new ChangeReplaySpeedAct(PlaybackSpeed.QuarterSpeed));
            _acts.Dispatch(new StartReplayAct(true));
            Until(() => _player.CurrentFrameNo >= 10);
            _acts.Dispatch(Act.STOP_PLAYER);
            _acts.Dispatch(new StartReplayAct(false));
            Until(() => _player.Status == PlayerStatus.Stopped);
            Assert.Equal(0, _player.CurrentFrameNo);
        }

        [Fact]
        public void StopSignalsSaveOnlyWhenTheySaySoACalibrationAsOneAndLiveViewNever()
        {
            Start();
            Mode(AppMode.Calibration);
            _acts.Dispatch(new CalibrationStopAct(-1, false));
            Assert.Equal(PlayerStatus.Stopped, _player.Status);
            Assert.Empty(Records());

            Mode(AppMode.Calibration);
            _acts.Dispatch(new CalibrationStopAct(-1, true));
            Assert.Equal("#Calibration-1", Records().Single().Name);

            Mode(AppMode.LiveDevice);
            _acts.Dispatch(Act.STOP_PLAYER);
            _acts.Dispatch(new AutoStopAct(-1, true));
            Assert.Single(Records());
        }

        /// <summary>A stop signal that keeps the recording's last second, with a Click marked before it and in it.</summary>
        [Fact]
        public void AStopThatKeepsTheLastSecondSavesItWithTheClickMarkedInThatSecondAlone()
        {
            Start();
            var labels = Di.Get<IMarkerLabelRepository>().Get();
            labels.Add(MarkerLabel.Create(labels, "Click", 0));
            Di.Get<IMarkerLabelRepository>().Save(labels);
            Mode(AppMode.Manual);
            _acts.Dispatch(Act.START_RECORDING);
            var recording = _player.GetSession();
            Until(() => recording.FramesCount >= 150);
            foreach (var frameNo in new[] { 5, recording.FramesCount - 10 })
                recording.Markers.Add(new Marker("click " + frameNo) { FrameNo = frameNo, Label = labels.Last() });

            _acts.Dispatch(new AutoStopAct(1, true));
            var saved = Sessions.Get(Records().Single().Id);
            Assert.Equal("Click", saved.Markers.Single().Label.Name);
        }

        [Fact]
        public void AutoModeAloneWatchesForLowPressure()
        {
            Start();
            Mode(AppMode.Auto);
            Assert.NotNull(_player.GetPainter(Painter.AUTO_STOP));
            Mode(AppMode.Manual);
            Assert.Null(_player.GetPainter(Painter.AUTO_STOP));
        }

        [Fact]
        public void WithNoStudentSelectedTheBoardIsShownAndAStudentsBalanceTargetsAreSaved()
        {
            Start();
            _acts.Dispatch(new StudentSelectedAct(null));
            Assert.Equal(AppMode.Live, Di.Get<IAppStore>().GetState().Mode);
            Until(() => _player.GetSession().FramesCount > 0);

            var guest = Di.Get<IStudentRepository>().Load().Single();
            _acts.Dispatch(new StudentSelectedAct(guest));
            Assert.Equal(PlayerStatus.Stopped, _player.Status);
            _acts.Dispatch(new BalanceTargetsWereChangedAct(new List<BalanceTarget> { new BalanceTarget("t") { Percent = 40 } }));
            Assert.Equal(40, Di.Get<IStudentRepository>().Load().Single().BalanceTargets.Single().Percent);
        }
    }
}
