/*
 * Drives the program's start, the app store and the panel layout calculators without a window.
 * StartTests points the DeviceFolder setting at a temp folder holding an .mxd and a frames file,
 * registers the app, then calls private StartUpViewModel steps by reflection in a fixed order.
 * AppStoreTests dispatches acts to a fresh AppStore and records every state and command it sends
 * out. PanelLayoutTests passes lists of null panels and prints each resulting rectangle as text.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using BrisaVo.App;
using BrisaVo.App.Acts.Store;
using BrisaVo.App.Configs;
using BrisaVo.App.Tools.Logs;
using BrisaVo.SDK.Devices;
using Golf.Acts;
using Golf.Apps;
using Golf.Apps.Stores;
using Golf.Bl.Acts;
using Golf.Bl.Apps.States;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Devices;
using Golf.ChildViews;
using Golf.Configs;
using Golf.Model;
using Golf.Model.Configs;
using Golf.Repo.Markers;
using Golf.Repo.Students;
using Golf.Tools.ViewArrange;
using Golf.Views.StartUp;
using Xunit;

namespace Golf.Tests
{
    /// <summary>
    /// The program's start as DiGolfModule joins it, on a fresh data folder holding the stand-in board's .mxd. The steps
    /// of StartUpViewModel.Initialize that hold no WPF type run in its order (its key shortcuts and the UI singletons
    /// need WPF, which Linux lacks).
    /// </summary>
    [Collection("Di")]
    public class StartTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own data folder, so the two start tests never share a
        /// database.
        /// </summary>
        readonly string _dir = Repo.TempDir();

        /// <summary>
        /// The lambda gives 7 for every cell, so the board's frames carry even pressure.
        /// </summary>
        public StartTests() => Prepare(_dir, SessionRepoTests.FrameLines(1, (k, x, y) => 7));

        /// <summary>The data folder <paramref name="dir"/> and the stand-in board fed the lines of a frames file.</summary>
        internal static void Prepare(string dir, IEnumerable<string> frameLines)
        {
            // The program takes its data folder from this app setting, so it is set before any
            // registration reads it.
            ConfigurationManager.AppSettings["DeviceFolder"] = dir + "/";
            Directory.CreateDirectory(dir);
            // This .mxd is the file the first test expects as the current board's FileName after
            // the LoadMxdFile step.
            File.Copy(Path.Combine(Repo.Root, "stubs", "BrisaVo.SDK", "Devices", "CLUB_SN1_standin.mxd"), Path.Combine(dir, "CLUB_SN1_standin.mxd"));
            var frames = Path.Combine(dir, "frames.txt");
            File.WriteAllLines(frames, frameLines);
            // The variable names the frames file, and Dispose clears it so that tests outside this
            // class do not read it.
            Environment.SetEnvironmentVariable(FramesFileBoard.FRAMES_VARIABLE, frames);
            // LiveDevice, one for the process, takes its dispatcher at its first use: the one of the board's tests.
            Di.RegisterInstance<IDispatcher>(BoardActs.Instance);
            DiAppConfig.RegisterLogger(new DummyLogger());
            // Reading Instance creates the one LiveDevice now, after the dispatcher is registered,
            // so this line must stay below RegisterInstance.
            _ = LiveDevice.Instance;
        }

        public void Dispose() => Environment.SetEnvironmentVariable(FramesFileBoard.FRAMES_VARIABLE, null);

        internal static StartUpViewModel Start()
        {
            // The app is registered first, then the module and its services; this version string
            // is what CurrentAppVersion returns in the first test.
            DiGolfModule.RegisterApp(AppCurrentType.Windows, "1.2.3");
            DiGolfModule.Register();
            DiGolfModule.RegisterServices();
            // The name matches no board, so the board the tests check afterwards comes from the
            // steps below.
            LiveDevice.Instance.SelectCurrent("no such board");

            var vm = new StartUpViewModel();
            // The steps run in Initialize's order; ResetMarkers takes the app type as its
            // argument.
            Step(vm, "LoadMxdFile");
            Step(vm, "ResetGuestDefaultApp");
            Step(vm, "ResetMarkers", AppCurrentType.Windows);
            return vm;
        }

        /// <summary>
        /// GetMethod returns null if a step is renamed, so Invoke then throws
        /// NullReferenceException; an exception thrown inside a step arrives wrapped in
        /// TargetInvocationException.
        /// </summary>
        static void Step(StartUpViewModel vm, string name, params object[] args) =>
            typeof(StartUpViewModel).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, args);

        [Fact]
        public void AFreshStartCreatesTheGuestSeedsTheLabelsAndStartsTheBoardOfTheMxd()
        {
            var vm = Start();

            Assert.Equal("1.2.3", vm.CurrentAppVersion);
            // Single also proves that exactly one student was created.
            var guest = Di.Get<IStudentRepository>().Load().Single();
            Assert.Equal("Guest", guest.FullName);
            // The guest must be current both in the store's state and in the saved app config.
            Assert.Equal(guest.Id, Di.Get<IAppStore>().GetState().Student.Id);
            Assert.Equal(guest.Id, GolfConfig.App.CurrentStudentId);
            // The labels compare in order as (Name, ShortCut) pairs, so the seeded list must match
            // the defaults one to one.
            Assert.Equal(MarkerLabel.GetDefaultListPitcher().Select(l => (l.Name, l.ShortCut)),
                Di.Get<IMarkerLabelRepository>().Get().Select(l => (l.Name, l.ShortCut)));
            var board = LiveDevice.Instance.Current;
            // Acquiring shows that the .mxd's board was started, not only chosen.
            Assert.Equal(("CLUB_SN1_standin.mxd", AcquisitionDeviceState.Acquiring), (board.FileName, board.DeviceState));
        }

        [Fact]
        public void TheNextStartKeepsTheGuestAndTheLabelsAPersonChanged()
        {
            Start();
            var labels = Di.Get<IMarkerLabelRepository>();
            var changed = labels.Get();
            // The change is saved before the second Start, so reseeding would overwrite "Kick" and
            // fail the checks below.
            changed[0].Name = "Kick";
            labels.Save(changed);

            Start();
            Assert.Equal("Guest", Di.Get<IStudentRepository>().Load().Single().FullName);
            Assert.Equal("Kick", labels.Get()[0].Name);
            // An unchanged count proves that the second start did not add the defaults again.
            Assert.Equal(MarkerLabel.GetDefaultListPitcher().Count, labels.Get().Count);
        }
    }

    public class AppStoreTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts with an empty store and
        /// empty record lists.
        /// </summary>
        readonly AppStore _store = new AppStore(new DummyLogger());
        readonly List<AppState> _states = new List<AppState>();
        readonly List<string> _commands = new List<string>();

        /// <summary>
        /// Every state the store sends out is appended here, which lets a test count the acts that
        /// reached listeners.
        /// </summary>
        public AppStoreTests() => _store.SubscribeStateListener(_states.Add);

        [Fact]
        public void AnActRunsTheReducersThenReachesTheStateListenersAndTheSubscribersOfItsCode()
        {
            _store.SubscribeCommand(Act.CHANGE_MODE, a => _commands.Add(a.ToString()));
            _store.SubscribeCommand(Act.DRAW_NEXT, a => _commands.Add(a.Code));

            _store.Dispatcher.Dispatch(new ChangeModeAct(AppMode.Manual));
            Assert.Equal(AppMode.Manual, _store.GetState().Mode);
            Assert.Equal(AppMode.Manual, _states.Single().Mode);
            // This subscriber records ToString, which gives the code followed by the mode.
            Assert.Equal(new[] { "CHANGE_MODE mode=Manual" }, _commands);

            // No reducer knows DRAW_NEXT: its subscribers hear it, the state listeners do not.
            _store.Dispatcher.Dispatch(Act.DRAW_NEXT);
            // Still one state: DRAW_NEXT reached its command subscriber but no state listener.
            Assert.Single(_states);
            Assert.Equal("DRAW_NEXT", _commands.Last());
        }

        [Fact]
        public void ASubscriberThatThrowsDoesNotKeepTheActFromTheOthers()
        {
            _store.SubscribeCommand(Act.STOP_PLAYER, a => throw new InvalidOperationException());
            _store.SubscribeCommand(Act.STOP_PLAYER, a => _commands.Add(a.Code));
            // This listener is added after the constructor's listener and throws on every state.
            _store.SubscribeStateListener(s => throw new InvalidOperationException());

            _store.Dispatcher.Dispatch(Act.STOP_PLAYER);
            // The first STOP_PLAYER subscriber throws, yet the second still records the code.
            Assert.Equal(new[] { "STOP_PLAYER" }, _commands);
            // The constructor's listener still receives the new state even though another listener
            // threw.
            Assert.Single(_states);
        }

        /// <summary>The flags the main toolbar's buttons follow (its view model holds WPF types).</summary>
        [Fact]
        public void TheToolbarFlagsFollowReplayStopDeviceAndCropActs()
        {
            Assert.True(_store.GetState().IsPlayerIdle);
            _store.Dispatcher.Dispatch(new StartReplayAct(true));
            Assert.False(_store.GetState().IsPlayerIdle);
            _store.Dispatcher.Dispatch(Act.PLAYER_STOPPED);
            Assert.True(_store.GetState().IsPlayerIdle);

            _store.Dispatcher.Dispatch(Act.DEVICE_CONNECTED);
            Assert.True(_store.GetState().IsDeviceConnected);
            _store.Dispatcher.Dispatch(Act.CROP_MARKER_ADDED);
            Assert.True(_store.GetState().IsCroppingToolVisible);
            // Review keeps the crop tool shown; only the switch to Live hides it.
            _store.Dispatcher.Dispatch(new ChangeModeAct(AppMode.Review));
            Assert.True(_store.GetState().IsCroppingToolVisible);
            _store.Dispatcher.Dispatch(new ChangeModeAct(AppMode.Live));
            Assert.False(_store.GetState().IsCroppingToolVisible);
            _store.Dispatcher.Dispatch(new ChangeReplaySpeedAct(25));
            // The last state sent to listeners is checked, which shows the speed change went out.
            Assert.Equal(25, _states.Last().ReplaySpeed);
        }

        [Fact]
        public void AStopEndsALiveRecordingAsItEndsAStoredOne()
        {
            _store.Dispatcher.Dispatch(new RecordingStartedAct(true));
            Assert.True(_store.GetState().IsLiveRecording);
            _store.Dispatcher.Dispatch(Act.STOP_PLAYER);
            // The flag clears on STOP_PLAYER here and on PLAYER_STOPPED below.
            Assert.False(_states.Last().IsLiveRecording);

            _store.Dispatcher.Dispatch(new RecordingStartedAct(true));
            _store.Dispatcher.Dispatch(Act.PLAYER_STOPPED);
            Assert.False(_states.Last().IsLiveRecording);
        }
    }

    /// <summary>Where the panels go on the shell's canvas (1250 x 850), by their proportions.</summary>
    public class PanelLayoutTests
    {
        /// <summary>
        /// The panels are null because the calculators use only how many each bucket holds.
        /// </summary>
        static IList<IChildView> Panels(int count) => Enumerable.Repeat<IChildView>(null, count).ToList();

        /// <summary>
        /// Each rectangle prints as "x,y WxH", for example "0,800 1250x50".
        /// </summary>
        static string[] Layout(IEnumerable<ViewCoordinate> coordinates) =>
            coordinates.Select(c => $"{c.Location.X},{c.Location.Y} {c.Size.Width}x{c.Size.Height}").ToArray();

        static readonly Size Screen = new Size(1250, 850);

        [Fact]
        public void OneBigPanelTakesTwoThirdsRightOfTheSidePanelAboveTheBottomBar()
        {
            // The outputs show the buckets as big, normal, small, side, bottom. The side panel is
            // 250 wide and the bottom bar 50 high, leaving 1000 x 800. Of that width, 667 goes to
            // the big panel and 333 to the normals, each 400 high. The big panel starts at 250 +
            // 333 = 583.
            var layout = new OneBigViewCoordinateCalculator().Calc(new ChildViewByBuckets(Panels(1), Panels(2), Panels(0), Panels(1), Panels(1)), Screen);
            // side, bottom, big, then the normal panels stacked between side and big
            Assert.Equal(new[] { "0,0 250x800", "0,800 1250x50", "583,0 667x800", "250,0 333x400", "250,400 333x400" }, Layout(layout));

            // With small panels only, they share the row under the big one.
            layout = new OneBigViewCoordinateCalculator().Calc(new ChildViewByBuckets(Panels(1), Panels(0), Panels(2), Panels(0), Panels(0)), Screen);
            // The small row is 200 high, leaving 850 - 200 = 650 for the big panel; the two small
            // panels take 1250 / 2 = 625 each.
            Assert.Equal(new[] { "0,0 1250x650", "0,650 625x200", "625,650 625x200" }, Layout(layout));
        }

        [Fact]
        public void WithoutABigPanelTheFirstNormalOneTakesItsPlace()
        {
            var layout = new OneBigViewCoordinateCalculator().Calc(new ChildViewByBuckets(Panels(0), Panels(2), Panels(0), Panels(0), Panels(1)), Screen);
            // With no side panel, the full 1250 splits into 833 (two thirds) for the first normal
            // panel and 417 for the second, placed left of it.
            Assert.Equal(new[] { "0,800 1250x50", "417,0 833x800", "0,0 417x800" }, Layout(layout));
        }

        [Fact]
        public void TwoBigPanelsShareTheTopTwoThirdsAndTheOthersTheRowBelow()
        {
            var layout = new BigTwoViewsCoordinateCalculator().Calc(new ChildViewByBuckets(Panels(2), Panels(2), Panels(1), Panels(0), Panels(0)), Screen);
            // Two thirds of 850 rounds to 567 for the big panels, 625 wide each. The row below is
            // 850 - 567 = 283 high: the small panel is 200 wide, and the normals share the other
            // 1050 as 525 each.
            Assert.Equal(new[] { "0,0 625x567", "625,0 625x567", "0,567 200x283", "200,567 525x283", "725,567 525x283" }, Layout(layout));
        }
    }
}
