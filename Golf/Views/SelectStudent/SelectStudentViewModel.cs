/*
 * Backs a student picker: it loads students from the repository, filters them as the search text
 * changes, and lets the user pick, add, edit or remove one. Adding, editing, removing and the
 * Loaded command each end in Init, which reloads the unfiltered list and resets the selection to
 * its first entry. Picking a student dispatches a selection act, points the live device at the
 * left or right board according to the student's handedness, sets IsNewUserSelected and closes the
 * view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Golf.Acts;
using Golf.Core;
using Golf.Repo.Students;
using BrisaVo.App.Acts.Store;
using BrisaVo.App.Extensions;
using Golf.Apps;
using Golf.Bl.Devices;
using Golf.Model;
using Golf.Repo.Markers;
using Golf.Views.EditStudent;

namespace Golf.Views.SelectStudent
{
    public class SelectStudentViewModel : BaseViewModel
    {
        #region Properties

        #region SelectCurrentStudent (states)

        public ICommand SelectCurrentStudent { get; set; }

        #endregion
        #region AddNewStudent (states)

        public ICommand AddNewStudent { get; set; }

        #endregion
        #region EditStudent (states)

        public ICommand EditStudent { get; set; }

        #endregion
        #region RemoveStudent (state)

        public ICommand RemoveStudent { get; set; }

        #endregion

        #region CloseWindowIconClicked (states)

        public  ICommand CloseWindowIconClicked { get; set; }

        #endregion

        #region Students (states)

        public List<Student> Students { get; private set; }

        #endregion

        #region IsSelectCurrentStudentEnabled

        /// <summary>
        /// Bound to the pick action; it is true once any row is selected, and the CurrentStudent
        /// setter raises its change notice because it has no backing field of its own.
        /// </summary>
        public bool IsSelectCurrentStudentEnabled => CurrentStudent != null;

        #endregion

        #region IsNewUserSelected (states)

        /// <summary>
        /// Set true only by selectStudent and false only by the close icon, so after the view
        /// closes it tells a confirmed pick from a cancel.
        /// </summary>
        public bool IsNewUserSelected { get; private set; }

        #endregion

        #region SearchInput

        private string _searchInput;

        public string SearchInput
        {
            get => _searchInput;
            // Each assignment reruns the filter, so the list refreshes on every keystroke.
            set
            {
                SetProperty(ref _searchInput, value);
                search();
            }
        }

        #endregion

        #region CurrentStudent

        public Student CurrentStudent
        {
            get => _currentStudent;
            set
            {
                SetProperty(ref _currentStudent, value);
                OnPropertyChanged(nameof(IsSelectCurrentStudentEnabled));
            }
        }

        #endregion

        #endregion

        #region Constructor

        public SelectStudentViewModel()
        {
            // In the designer no services are resolved and every command stays null.
            if (InDesignMode()) return;
            _repository = global::BrisaVo.App.Di.Get<IStudentRepository>();
            _dispatcher = global::BrisaVo.App.Di.Get<IDispatcher>();
            _viewNavigator = global::BrisaVo.App.Di.Get<IViewNavigator>();
            _appSettings = Golf.Apps.AppSetting.Create();
            SelectCurrentStudent = new Command(selectStudent);
            AddNewStudent = new Command(addNewStudent);
            EditStudent = new Command(editStudent);
            RemoveStudent = new Command(removeStudent);

            // The list is first filled when the view raises Loaded, not in the constructor.
            Loaded = new Command(Init);

            CloseWindowIconClicked = new Command(CloseThisView);
        }

        #endregion

        #region Methods

        private void CloseThisView()
        {
            IsNewUserSelected = false;

            CloseView.Invoke();
        }

        private readonly IStudentRepository _repository;
        private readonly IDispatcher _dispatcher;
        private readonly IViewNavigator _viewNavigator;
        private Student _currentStudent;
        private Golf.Apps.AppSetting _appSettings;

        private void Init()
        {
            
            Students = GetStudentList(null);
            CurrentStudent = Students.FirstOrDefault();
            OnPropertyChanged(nameof(Students));
        }

        private void search()
        {
            Students = GetStudentList(SearchInput);
            // When exactly one student matches, it is selected; with zero or several matches the
            // previous selection is kept, even if that student is no longer listed.
            if (Students.Count == 1)
                CurrentStudent = Students.First();
            OnPropertyChanged(nameof(Students));
        }

        private void removeStudent()
        {
            _repository.Delete(_currentStudent);
            // Reloads the list after the delete and moves the selection to the first remaining
            // student.
            Init();
        }

        private void editStudent()
        {
            if (_currentStudent == null)
                return;
            // Reloads the record by Id so that the act and the dialog get the stored copy rather
            // than the row bound to the list.
            var student = _repository.Get(x => x.Id == _currentStudent.Id);
            _dispatcher.Dispatch(new StudentSelectedAct(student));
            var args = new EditStudentArgs
            {
                StudentId = student.Id,
                Title = "EDIT PLAYER"
                
            };
            _viewNavigator.ShowDialog<EditStudentViewModel>(args);
            // Init runs after the dialog returns, so edits appear in the list, but the search
            // filter and the current selection are dropped.
            Init();
        }

        private void addNewStudent()
        {

            var args = new EditStudentArgs
            {
                Title = "ADD PLAYER",
            };
            // No StudentId is set here, unlike in editStudent.
            _viewNavigator.ShowDialog<EditStudentViewModel>(args);
            Init();
        }

        private void selectStudent()
        {
            var student = _repository.Get(x => x.Id == _currentStudent.Id);
            _dispatcher.Dispatch(new StudentSelectedAct(student));
            // Left-handed students use the left board setting; all others use the right one.
            var device = student.IsLeft
                ? _appSettings.LeftBoard
                : _appSettings.RightBoard;
            LiveDevice.Instance.SelectCurrent(device);
            IsNewUserSelected = true;

            CloseView.Invoke();
        }

        private List<Student> GetStudentList(string searchText)
        {
            var list = _repository.Load().AsEnumerable();
            // Matching is a case-insensitive substring test on FullName; null or empty text skips
            // filtering entirely.
            if (searchText.IsNotEmpty())
            {
                searchText = searchText.ToLower();
                list = list.Where(x => x.FullName.ToLower().Contains(searchText));
            }

            // Sorting on a bool in descending order puts any student whose first name is exactly
            // Guest first, then the rest by first name; for Zoe, Guest, Amy the result is Guest,
            // Amy, Zoe.
            return list.OrderByDescending(x => x.FirstName == "Guest").ThenBy(x => x.FirstName).ToList();
        }

        #endregion
    }
}
