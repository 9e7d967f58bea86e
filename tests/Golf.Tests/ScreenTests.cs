/*
 * Drives the screens' view models the way their views do, on top of the program started by
 * StartTests. The constructor registers Fake proxies for the UI thread, progress runner, message
 * dialog, session player and navigator. Posted work therefore runs on the calling thread, each
 * message is recorded in _messages, and each player Clear is counted. When a screen asks the
 * navigator for a dialog, ShowDialog builds that view model, prepares it through Show, records it,
 * and runs the test's _person part on it before the caller's callback. Each test assigns _person
 * before the command that opens the dialog, so that order matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BrisaVo.App;
using BrisaVo.App.Acts.Store;
using Golf.Acts;
using Golf.Apps;
using Golf.Bl.Acts;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Devices;
using Golf.Bl.Tools;
using Golf.Core;
using Golf.Model;
using Golf.Model.Io;
using Golf.Model.Sessions;
using Golf.Player;
using Golf.Repo.Markers;
using Golf.Repo.Sessions;
using Golf.Repo.Students;
using Golf.SessionDetails;
using Golf.Tools;
using Golf.Tools.MessageDialogView;
using Golf.Upload.Configs;
using Golf.Views.AnalyticGrid;
using Golf.Views.AppSettings;
using Golf.Views.EditStudent;
using Golf.Views.MarkerLabels;
using Golf.Views.SelectStudent;
using Golf.Views.SessionExplorer;
using Golf.Views.UploadSetup;
using Xunit;

namespace Golf.Tests
{
    /// <summary>An interface whose calls go to one handler; a call it leaves unanswered returns its type's default.</summary>
    public class Fake<T> : DispatchProxy
    {
        /// <summary>
        /// The one handler that every interface call is routed to. Of sets it right after the proxy
        /// is created, before any call can reach Invoke.
        /// </summary>
        Func<MethodInfo, object[], object> _handler;

        public static T Of(Func<MethodInfo, object[], object> handler)
        {
            // Create<T, Fake<T>> returns the proxy typed as T, so it is cast through object to
            // reach the Fake<T> instance and store the handler on it.
            var fake = Create<T, Fake<T>>();
            ((Fake<T>)(object)fake)._handler = handler;
            return fake;
        }

        /// <summary>
        /// A null from the handler becomes the return type's default. A value type such as bool or
        /// int gets false or 0 from Activator.CreateInstance, while void and reference types get
        /// null.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) => _handler(method, args)
            ?? (method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null);
    }

    /// <summary>
    /// The screens' view models as their views drive them, after the program's start (StartTests). A dialog that a
    /// screen opens gets what the navigator gives it (arguments, close action, Loaded), then the person's part runs.
    /// The UI thread and the progress runner are the calling thread; messages and the player's Clear are noted.
    /// </summary>
    [Collection("Di")]
    public class ScreenTests : IDisposable
    {
        /// <summary>
        /// Created for each test and disposed in Dispose.
        /// </summary>
        readonly StartTests _start = new StartTests();
        /// <summary>
        /// Holds the text, or the exception's Message, of each message shown.
        /// </summary>
        readonly List<string> _messages = new List<string>();
        /// <summary>
        /// Holds every dialog view model in the order the navigator opened them, so _dialogs.Last()
        /// is the most recent one.
        /// </summary>
        readonly List<BaseViewModel> _dialogs = new List<BaseViewModel>();
        /// <summary>
        /// Holds the view models whose CloseView ran; a dialog that stays open never appears here.
        /// </summary>
        readonly List<BaseViewModel> _closed = new List<BaseViewModel>();
        /// <summary>
        /// The person's part, run on each dialog after its Loaded. It defaults to doing nothing, so
        /// a dialog opened without one is left as it loaded.
        /// </summary>
        Action<BaseViewModel> _person = _ => { };
        int _playerCleared;

        public ScreenTests()
        {
            // Runs the start first; the fakes below are registered after it.
            StartTests.Start();
            // Runs the action argument at once, so UI-thread work is finished before the command
            // that posted it returns.
            Di.RegisterInstance(Fake<IUiThread>.Of((m, a) => { ((Action)a[0])(); return null; }));
            // Only Run executes its action; any other progress-runner call returns its default.
            Di.RegisterInstance(Fake<IProgressRunner>.Of((m, a) => { if (m.Name == "Run") ((Action)a[0])(); return null; }));
            // The first argument is either a string or an Exception, and either way its text is
            // recorded.
            Di.RegisterInstance(Fake<IMessageDialog>.Of((m, a) => { _messages.Add(a[0] as string ?? ((Exception)a[0]).Message); return null; }));
            // Counts each Clear; every other player call falls through to defaults.
            Di.RegisterInstance(Fake<ISessionPlayer>.Of((m, a) => m.Name == "Clear" ? (object)_playerCleared++ : null));
            // Registered as IViewNavigator but built on the extension interface, so calls through
            // either interface reach ShowDialog.
            Di.RegisterInstance<IViewNavigator>(Fake<IViewNavigatorDialogExtension>.Of(ShowDialog));
        }

        public void Dispose() => _start.Dispose();

        object ShowDialog(MethodInfo method, object[] args)
        {
            // Any other navigator method is answered with defaults.
            if (method.Name != "ShowDialog") return null;
            // The generic argument names the dialog's view model type, built with its
            // parameterless constructor; the first argument, if any, becomes its Arguments.
            var vm = Show((BaseViewModel)Activator.CreateInstance(method.GetGenericArguments()[0]), args.FirstOrDefault());
            _dialogs.Add(vm);
            _person(vm);
            // A second argument is the caller's delegate. It is invoked with the view model after
            // the person's part, so it sees what the person entered.
            if (args.Length > 1) ((Delegate)args[1])?.DynamicInvoke(vm);
            return null;
        }

        /// <summary>What the navigator gives a dialog's view model before its view shows.</summary>
        T Show<T>(T vm, object args = null) where T : BaseViewModel
        {
            // With no arguments, the view model keeps its own Arguments.
            if (args != null) vm.Arguments = args;
            // Closing records the view model instead of closing a window, which the tests check
            // through _closed.
            vm.CloseView = () => _closed.Add(vm);
            // Loaded may be null; when set it is executed as the view's load would.
            vm.Loaded?.Execute(null);
            return vm;
        }

        static T Get<T>() => Di.Get<T>();

        /// <summary>
        /// The guest student, found by full name.
        /// </summary>
        static Student Guest => Get<IStudentRepository>().Get(s => s.FullName == Student.GUEST);

        static void Boards(string left, string right)
        {
            // Stores the serials of the left and right boards in the app settings before a screen
            // reads them.
            var settings = AppSetting.Create();
            settings.LeftBoard = left;
            settings.RightBoard = right;
            settings.Save();
        }

        /// <summary>
        /// Returns a person's part that fills the edit form's names and side, then presses Save.
        /// </summary>
        static Action<BaseViewModel> Fill(string first, string last, bool isLeft) => vm =>
        {
            var form = (EditStudentViewModel)vm;
            (form.StudentFirstName, form.StudentLastName, form.IsLeft) = (first, last, isLeft);
            form.SaveCommand.Execute(null);
        };

        /// <summary>The explorer's side panel as the shell opens it, after the shell switches to the sessions.</summary>
        static SessionExplorerViewModel Explorer()
        {
            // The explorer is built before the switch to SessionsExplorer is dispatched.
            var explorer = new SessionExplorerViewModel();
            Get<IDispatcher>().Dispatch(new ChangeModeAct(AppMode.SessionsExplorer));
            return explorer;
        }

        [Fact]
        public void AStudentIsAddedEditedSelectedWithTheBoardOfItsSideAndRemoved()
        {
            Boards(left: "2", right: "1");
            var select = Show(new SelectStudentViewModel());
            Assert.Equal(new[] { "Guest" }, select.Students.Select(s => s.FullName));

            // The new student is put on the right side.
            _person = Fill("Ann", "Lee", isLeft: false);
            select.AddNewStudent.Execute(null);
            Assert.Equal(new[] { "Guest", "Ann Lee" }, select.Students.Select(s => s.FullName));

            select.CurrentStudent = select.Students[1];
            _person = vm =>
            {
                var form = (EditStudentViewModel)vm;
                (form.HeightFeet, form.HeightInches, form.Team, form.IsLeft) = (5, 10, "Hawks", true);
                form.SaveCommand.Execute(null);
            };
            select.EditStudent.Execute(null);
            var ann = Get<IStudentRepository>().Get(s => s.FirstName == "Ann");
            Assert.Equal((70, "Hawks", true), (ann.Height, ann.Team, ann.IsLeft));

            // The search is lower case but still finds "Ann Lee", and the current student follows
            // the match.
            select.SearchInput = "lee";
            Assert.Equal(ann.Id, select.CurrentStudent.Id);
            Assert.Equal("1", LiveDevice.Instance.Current.GetSerialNumber());
            // Ann is now on the left after the edit, so selecting her stores her in the app state
            // and closes the dialog.
            select.SelectCurrentStudent.Execute(null);
            Assert.Equal(ann.Id, Get<IAppStore>().GetState().Student.Id);
            // The left board ("2") is not connected: the right one is let go.
            Assert.Null(LiveDevice.Instance.Current);
            Assert.Contains(select, _closed);

            // Removes the current student, Ann, from both the list and the repository.
            select.RemoveStudent.Execute(null);
            Assert.Equal(new[] { "Guest" }, select.Students.Select(s => s.FullName));
            Assert.Null(Get<IStudentRepository>().Get(s => s.Id == ann.Id));
        }

        [Fact]
        public void OfTwoStudentsOfOneNameTheChosenOneIsSelectedAndEditedAndANamelessOneIsNotSaved()
        {
            var students = Get<IStudentRepository>();
            students.Save(new Student { FirstName = "Ann", LastName = "Lee", Team = "A" });
            var second = new Student { FirstName = "Ann", LastName = "Lee", Team = "B" };
            students.Save(second);
            var select = Show(new SelectStudentViewModel());

            // The two students share a name and differ only by Id and Team, so the chosen one is
            // found by Id.
            select.CurrentStudent = select.Students.Single(s => s.Id == second.Id);
            select.SelectCurrentStudent.Execute(null);
            Assert.Equal(second.Id, Get<IAppStore>().GetState().Student.Id);
            select.EditStudent.Execute(null);
            // The edit form opened for the selection shows the second student's team.
            Assert.Equal("B", ((EditStudentViewModel)_dialogs.Last()).Team);

            // A form with both names empty shows the error, stays open and saves nothing. That
            // leaves 3 students: the guest and the two named Ann.
            _person = Fill("", "", isLeft: true);
            select.AddNewStudent.Execute(null);
            var form = (EditStudentViewModel)_dialogs.Last();
            Assert.Equal("First or Last name is required", form.ErrorMessage);
            Assert.DoesNotContain(form, _closed);
            Assert.Equal(3, students.Load().Count);
        }

        [Fact]
        public void TheExplorerListsLoadsExportsAndRemovesTheStudentsSessionAndChangesStudent()
        {
            // Three frames in which each cell holds k + x, saved for the guest.
            var session = SessionRepoTests.Record(3, (k, x, y) => k + x);
            Get<ISessionRepository>().Save(session, Guest.Id);
            ISession loaded = null;
            // Subscribed before the explorer exists, so the load that follows it is caught.
            Get<IAppStore>().SubscribeCommand(Golf.Bl.Acts.Act.SESSION_WAS_LOADED, a => loaded = ((SessionWasLoadedAct)a).Session);

            var explorer = Explorer();
            Assert.Equal("Guest", explorer.CurrentStudent.FullName);
            Assert.Equal(session.Id, explorer.SessionsList.Single().Id);
            // The load is polled for up to 5000 ms, so it may complete after Explorer returns.
            Assert.True(SpinWait.SpinUntil(() => loaded?.Id == session.Id, 5000));

            // Export writes a single file into the app folder's csv subfolder and keeps the
            // current session.
            explorer.SaveCSVSessionCommand.Execute(null);
            Assert.Single(Directory.GetFiles(Get<IFolder>().GetApp() + @"\csv"));
            Assert.Equal(session.Id, explorer.CurrentSession.Id);

            // Removing the session empties both the list and the repository, and clears the player
            // once.
            explorer.RemoveSessionCommand.Execute(null);
            Assert.Empty(explorer.SessionsList);
            Assert.Empty(Get<ISessionRepository>().Load(r => true));
            Assert.Equal(1, _playerCleared);

            var ann = new Student { FirstName = "Ann" };
            Get<IStudentRepository>().Save(ann);
            // In the select dialog, the person picks Ann by Id and confirms.
            _person = vm =>
            {
                var select = (SelectStudentViewModel)vm;
                select.CurrentStudent = select.Students.Single(s => s.Id == ann.Id);
                select.SelectCurrentStudent.Execute(null);
            };
            explorer.ChangeStudentCommand.Execute(null);
            Assert.Equal(ann.Id, explorer.CurrentStudent.Id);
        }

        [Fact]
        public void SessionDetailsAreSavedToTheRecordAndCancelledOnesAreNot()
        {
            var session = SessionRepoTests.Record(2, (k, x, y) => x);
            Get<ISessionRepository>().Save(session, Guest.Id);
            var explorer = Explorer();

            _person = vm =>
            {
                var details = (SessionDetailsViewModel)vm;
                (details.Record.Name, details.Record.Comment, details.Record.UserShiftVideoTime) = ("Drive", "windy", 120);
                details.SaveCommand.Execute(null);
            };
            explorer.EditSessionCommand.Execute(null);
            var record = Get<ISessionRepository>().GetRecord(session.Id);
            Assert.Equal(("Drive", "windy", 120), (record.Name, record.Comment, record.UserShiftVideoTime));
            Assert.Equal("Drive", explorer.CurrentSession.Name);

            // A cancelled edit leaves the stored name "Drive" unchanged.
            _person = vm =>
            {
                ((SessionDetailsViewModel)vm).Record.Name = "Putt";
                ((SessionDetailsViewModel)vm).CancelCommand.Execute(null);
            };
            explorer.EditSessionCommand.Execute(null);
            Assert.Equal("Drive", Get<ISessionRepository>().GetRecord(session.Id).Name);
        }

        [Fact]
        public void AppSettingsAreSavedAndKeepTheStoredBoards()
        {
            Boards(left: "2", right: "1");
            var settings = Show(new AppSettingsViewModel());

            // Afterwards AutoLoop is expected to be true.
            settings.ChangeAutoMode.Execute(null);
            (settings.Linear, settings.NonLinear) = (false, true);
            settings.SaveCommand.Execute(null);

            var saved = AppSetting.Create();
            // The boards stored before the screen opened are kept as "2" on the left and "1" on
            // the right.
            Assert.Equal((true, false, "2", "1"), (saved.AutoLoop, saved.LinearBg, saved.LeftBoard, saved.RightBoard));
            Assert.Contains(settings, _closed);
        }

        [Fact]
        public void TwoBoardSettingsCountTheCurrentBoardOnce()
        {
            // Reports the app type as Synergy; every other IAppCurrent call gets its default.
            Di.RegisterInstance(Fake<IAppCurrent>.Of((m, a) => m.Name == "get_Type" ? AppCurrentType.Synergy : null));
            var settings = Show(new AppSettingsViewModel());

            // Only the connected board "1" is listed, once. With fewer than two devices, the
            // warning is set.
            Assert.Equal(new[] { "1" }, settings.DevicesConnected);
            Assert.Equal("Warning: you should have at least two devices for setup", settings.WarningMessage);
        }

        [Fact]
        public void MarkerLabelsEditedFromTheSettingsAreSaved()
        {
            var before = Get<IMarkerLabelRepository>().Get();
            _person = vm =>
            {
                var labels = (MarkerLabelListViewModel)vm;
                (labels.Markers[0].Name, labels.Markers[0].ShortCut, labels.Markers[0].Color) = ("Kick", 0, "#000080");
                labels.Markers[1].Remove.Execute(null);
                labels.AddNewCommand.Execute(null);
                labels.SaveCommand.Execute(null);
            };
            Show(new AppSettingsViewModel()).ChangeMarkersCommand.Execute(null);

            var after = Get<IMarkerLabelRepository>().Get();
            Assert.Equal(("Kick", 0, "#000080"), (after[0].Name, after[0].ShortCut, after[0].Color));
            // After the rename and removal, the labels between the first and last match those of
            // before from its third on.
            Assert.Equal(before.Skip(2).Select(l => l.Id), after.Skip(1).SkipLast(1).Select(l => l.Id));
            // The last label is the new one, with an Id that none of the old labels had.
            Assert.DoesNotContain(after.Last().Id, before.Select(l => l.Id));
        }

        [Fact]
        public void UploadSettingsFromTheSettingsAreSaved()
        {
            _person = vm =>
            {
                var upload = (UploadSetupViewModel)vm;
                (upload.ServerUrl, upload.ReadyTime, upload.IsPaused) = ("http://127.0.0.1:5080/", 60, true);
                upload.SaveCommand.Execute(null);
            };
            Show(new AppSettingsViewModel()).SetupUploadCommand.Execute(null);

            // The config is resolved after the dialog saves, and holds the values entered.
            var config = Get<UploadConfig>();
            Assert.Equal(("http://127.0.0.1:5080/", 60, true), (config.ServerUrl, config.SessionReadyTimeSec, config.IsPaused));
        }

        [Fact]
        public void TheSwingAnalysisRowsShowTheSessionsSwing()
        {
            // Swing(2.2) puts the hit at frame 220.
            var grid = Show(new AnalyticGridViewModel(), new AnalyticGridArgs { Session = SessionRepoTests.Swing(2.2) });

            // Row 0 is skipped. The five rows after it include one whose name and value are both
            // empty, which formats as " ".
            Assert.Equal(new[] { "Back Weight 0.50", "Back Time 0.700 s", " ", "Hit Balance 50 : 50", "Hit Weight 2.00" },
                grid.Rows.Skip(1).Take(5).Select(r => $"{r.Name} {r.Value}"));
            Assert.Equal(15, grid.Rows.Count);
        }

        [Fact]
        public void ASwingTooShortIsWarnedAndClosedAndAFailedAnalysisShownAsAnError()
        {
            // A 100-frame session with the hit at 0.5 s gives the short-session message, closes
            // the grid and leaves it without rows.
            var grid = Show(new AnalyticGridViewModel(), new AnalyticGridArgs { Session = SessionRepoTests.Swing(0.5, 100) });
            Assert.Equal("Session is too short to analyze.", _messages.Single());
            Assert.Contains(grid, _closed);
            Assert.Empty(grid.Rows);

            // Args with no session count as a failed analysis: a second message is shown, and the
            // grid stays open.
            grid = Show(new AnalyticGridViewModel(), new AnalyticGridArgs());
            Assert.Equal(2, _messages.Count);
            Assert.DoesNotContain(grid, _closed);
        }
    }
}
