/*
 * Shows the sessions of the current student and loads the selected one. A change-mode act from the
 * store starts the flow: entering the sessions explorer reloads the student, refills SessionsList
 * with the newest first and selects the first entry. Setting CurrentSession runs LoadSession under
 * a progress runner, which dispatches the loaded session. Editing, exporting to CSV, cropping and
 * removing a session all reload the list and then select a record again, by id or by position.
 */
using BrisaVo.App;
using BrisaVo.App.Acts;
using BrisaVo.App.Acts.Store;
using BrisaVo.App.Logs;
using Golf.Acts;
using Golf.Apps;
using Golf.Bl;
using Golf.Bl.Acts;
using Golf.Bl.Apps.Stores;
using Golf.Bl.FakeSession;
using Golf.Bl.Tools;
using Golf.Core;
using Golf.Model;
using Golf.Model.Configs;
using Golf.Model.Sessions;
using Golf.Player;
using Golf.Repo.Sessions;
using Golf.Repo.Students;
using Golf.SessionDetails;
using Golf.SessionExplorer;
using Golf.Tools;
using Golf.Tools.MessageDialogView;
using Golf.Views.EditStudent;
using Golf.Views.SelectStudent;
using BrisaVo.SDK.Exceptions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Golf.Views.SessionExplorer
{
    public class SessionExplorerViewModel : BaseViewModel
    {

        /// <summary>
        /// ReloadSessions replaces the whole list with freshly mapped records, so a selection has
        /// to be found again by id afterwards.
        /// </summary>
        public ObservableCollection<SessionExplorerRecordViewModel> SessionsList { get; } = new ObservableCollection<SessionExplorerRecordViewModel>();

        private readonly IStudentRepository _studentRepository;
        private readonly IViewNavigator _viewNavigator;
        private Student _currentStudent;
        private readonly IProgressRunner _progressRunner;
        private readonly IDispatcher _dispatcher;
        private readonly ISessionRepository _sessionRepository;
        private readonly IMessageDialog _messageDialog;
        private readonly IUiThread _uiThread;
        private readonly ISessionPlayer _player;
        private readonly ILogger _logger;

        private SessionExplorerRecordViewModel _currentSession;
        /// <summary>
        /// Loads only when the value actually changes and is non-null; setting the same record
        /// again does nothing, and null clears the selection without loading.
        /// </summary>
        public SessionExplorerRecordViewModel CurrentSession
        {
            get => _currentSession;
            set
            {
                if (_currentSession != value)
                {
                    SetProperty(ref _currentSession, value);
                    if (value != null)
                        LoadSession(value.Name);
                }
            }
        }


        public ICommand SaveCSVSessionCommand { get; set; }
        public ICommand EditSessionCommand { get; set; }
        public ICommand RemoveSessionCommand { get; set; }
        public ICommand EditStudentCommand { get; set; }
        public ICommand ChangeStudentCommand { get; set; }

        #region Student

        public Student CurrentStudent
        {
            get => _currentStudent;
            set => SetProperty(ref _currentStudent, value);
        }

        #endregion
        public SessionExplorerViewModel()
        {
            if (InDesignMode())
                return;

            ChangeStudentCommand = new Command(ChangeStudent);
            EditStudentCommand = new Command(EditStudent);
            SaveCSVSessionCommand = new Command(SaveCSVSession);
            EditSessionCommand = new Command(EditSession);
            RemoveSessionCommand = new Command(RemoveSession);
            _uiThread = Di.Get<IUiThread>();
            _logger = Di.Get<ILogger>();
            _viewNavigator = Di.Get<IViewNavigator>();
            _progressRunner = Di.Get<IProgressRunner>();
            _messageDialog = Di.Get<IMessageDialog>();
            _sessionRepository = Di.Get<ISessionRepository>();
            _studentRepository = Di.Get<IStudentRepository>();
            _player = Di.Get<ISessionPlayer>();
            var store = Di.Get<IAppStore>();
            _dispatcher = store.Dispatcher;
            // The constructor loads nothing itself; the list is first filled when a CHANGE_MODE
            // act for the sessions explorer arrives.
            store.SubscribeCommand(Act.CHANGE_MODE, ChangeMode);
            store.SubscribeCommand("SESSION_WAS_CROPPED", SessionWasCropped);
        }

        /// <summary>
        /// The cropped session must be in the reloaded list, because First throws
        /// InvalidOperationException otherwise.
        /// </summary>
        private void SessionWasCropped(IAct act)
        {
            var cropped = (SessionWasCropped)act;
            ReloadSessions();
            CurrentSession = SessionsList.First(x => x.Id == cropped.Session.Id);
        }


        private void EditStudent()
        {
            // Without a student there is nothing to edit; after the dialog the student is read
            // again from the repository so saved changes show up.
            if (_currentStudent == null) return;

            _viewNavigator.ShowDialog<EditStudentViewModel>(new EditStudentArgs
            {
                StudentId = CurrentStudent.Id,
                Title = "EDIT PLAYER"
            });

            LoadStudent();
        }

        /// <summary>
        /// The two fixed fake names bypass the repository. Any other name loads by
        /// CurrentSession.Id rather than by name, and the three max values are copied from the list
        /// record onto the loaded session.
        /// </summary>
        private void LoadSession(string name)
        {
            _progressRunner.Run(() =>
            {
                try
                {
                    ISession session;
                    switch (name)
                    {
                        case "Fake Session":
                            session = new SessionLoader().Load();
                            break;
                        case "Fake Session 2":
                            session = new SessionLoader().Load2();
                            break;
                        default:
                            session = _sessionRepository.Get(CurrentSession.Id);
                            session.BothMax = CurrentSession.BothMax;
                            session.LeadMax = CurrentSession.LeadMax;
                            session.PowerMax = CurrentSession.PowerMax;
                            break;
                    }
                    // The result is published asynchronously through the dispatcher rather than
                    // returned.
                    _dispatcher.DispatchAsync(new SessionWasLoadedAct(session));

                    
                }
                catch (MexException e)
                {
                    // Only a corrupted file is logged with the session id and shown as a warning;
                    // other MexException codes go to the general error dialog, and other exception
                    // types are not caught here.
                    if (e.ErrorCode == ErrorCode.CorruptedFile)
                    {
                        _logger.Error(e, $"Session Id={CurrentSession.Id}");
                        _messageDialog.Warning("Session file is corrupted and cannot be open.",true);
                    }
                    else
                    {
                        _messageDialog.Error(e);
                    }
                }
            }, "Loading...");
        }

        private void ReloadSessions()
        {
            // The query runs on the calling thread and needs _currentStudent to be set; sorting by
            // StartTimeRecording in descending order puts the newest first, and only the
            // collection update is sent to the UI thread.
            var records = _sessionRepository.Load(x => x.Student.Id == _currentStudent.Id)
                .Select(SessionExplorerRecordViewModel.ToVm)
                .OrderByDescending(x => x.StartTimeRecording)
                .ToList();
            _uiThread.Execute(() =>
            {
                SessionsList.Clear();
                foreach (var item in records)
                {
                    SessionsList.Add(item);
                }
            });
        }

        private void ChangeStudent()
        {
            // Closing the student picker dispatches a sessions-explorer mode change, which runs
            // ChangeMode again and reloads the student and sessions; the plain navigator path has
            // no such callback.
            void OnSelectStudentClosed(SelectStudentViewModel _)
            {

                _dispatcher.Dispatch(new ChangeModeAct(AppMode.SessionsExplorer));
            }

            if(_viewNavigator is IViewNavigatorDialogExtension navigator)
            {
                navigator.ShowDialog<SelectStudentViewModel>(null, OnSelectStudentClosed);
            }
            else
            {
                _viewNavigator.ShowDialog<SelectStudentViewModel>();
            }
        }

        private void SaveCSVSession()
        {
            // Reads the full session by id before the export, then finds the selection again by id
            // because ReloadSessions rebuilt the records.
            var session = _sessionRepository.Get(CurrentSession.Id);
            _sessionRepository.SaveCSV(session);

            ReloadSessions();

            CurrentSession = SessionsList.First(x => x.Id == session.Id);
        }

        private void EditSession()
        {
            var id = CurrentSession.Id;

            // After the details dialog the list is reloaded and the same id selected again, so
            // edits made in the dialog appear in the list.
            _viewNavigator.ShowDialog<SessionDetailsViewModel>(new SessionDetailsArgs
            {
                SessionId = id
            });

            ReloadSessions();

            CurrentSession = SessionsList.First(x => x.Id == id);
        }

        private void RemoveSession()
        {
            RemoveSession(CurrentSession.Id);
        }


        private void RemoveSession(string sessionId)
        {
            // The record's position is kept so that a neighbour can be selected. Example: removing
            // index 2 of three leaves two records, and SelectSession(2) finds Count 2 ≤ 2 and
            // picks index 1, the new last entry; removing index 0 picks the record that moved into
            // index 0.
            var selectedSession = SessionsList.FirstOrDefault(x => x.Id == sessionId);
            if (selectedSession != null)
            {
                var index = SessionsList.IndexOf(selectedSession);
                _sessionRepository.Delete(CurrentSession.Id);
                SessionsList.Remove(selectedSession);

                SelectSession(index);
            }
        }

        private void ChangeMode(IAct act)
        {
            // Other modes are ignored; entering the sessions explorer always starts at the first,
            // newest session.
            if (((ChangeModeAct)act).Mode == AppMode.SessionsExplorer)
            {
                LoadStudent();

                ReloadSessions();
                SelectSession(0);
            }
        }

        private void SelectSession(int index)
        {
            // An empty list clears the player and dispatches the crop-marker removal instead of
            // selecting anything.
            if (SessionsList.Count == 0)
            {
                _player.Clear();
                _dispatcher.Dispatch(Act.CROP_MARKERS_REMOVED);
                return;
            }
            // An index past the end steps back one place, which covers removing the last record;
            // callers must pass at most Count.
            CurrentSession = SessionsList.Count <= index ? SessionsList[index - 1] : SessionsList[index];
        }

        private void LoadStudent()
        {
            // Looks the student up by the id held in GolfConfig.App.CurrentStudentId, so changing
            // the student means changing that value.
            CurrentStudent = _studentRepository.Get(x => x.Id == GolfConfig.App.CurrentStudentId);
        }
    }
}
