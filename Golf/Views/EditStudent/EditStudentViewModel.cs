/*
 * Backs the student edit form: when the view loads, it looks up the student named in
 * EditStudentArgs, or starts a new one, and copies the model into bindable properties. On the way
 * in, it splits the stored height into feet and inches and parses the month-year birth date. Save
 * copies the properties back into the model and checks that a name is present, then writes through
 * the student repository and closes the view, while Cancel only closes. The repository, commands
 * and Loaded hook are set up only outside design mode, and Init needs Arguments to be in place
 * before the view loads. BoolInverterConverter is a binding helper that negates booleans in both
 * directions.
 */
using Golf.Core;
using Golf.Model;
using Golf.Repo.Students;
using BrisaVo.App;
using BrisaVo.App.Extensions;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Input;

namespace Golf.Views.EditStudent
{
    /// <summary>
    /// Passed as the view model's Arguments; a StudentId with no stored match opens the form on a
    /// new Student, and Title becomes the form heading.
    /// </summary>
    public class EditStudentArgs
    {
        public string StudentId { get; set; }
        public string Title { get; set; }
    }

    public class EditStudentViewModel : BaseViewModel
    {
        readonly IStudentRepository _repository;

        string _studentFirstName;
        string _studentLastName;
        int _studentHeightFeet;
        int _studentHeightInches;
        int _studentWeight;
        DateTime _studentAge;
        string _studentTeam;
        bool _studentIsLeft;
        string _errorMessage = "";
        string _title;
        /// <summary>
        /// The model being edited, assigned in Init as either the stored student or a new one, and
        /// written into in place by FillModel and SaveStudent.
        /// </summary>
        Student _student;

        public ICommand CancelCommand { get; set; }
        public ICommand SaveCommand { get; set; }

        public string StudentFirstName
        {
            get => _studentFirstName;
            set => SetProperty(ref _studentFirstName, value);
        }

        public string StudentLastName
        {
            get => _studentLastName;
            set => SetProperty(ref _studentLastName, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public int HeightFeet
        {
            get => _studentHeightFeet;
            set => SetProperty(ref _studentHeightFeet, value);
        }
        public int HeightInches
        {
            get => _studentHeightInches;
            set => SetProperty(ref _studentHeightInches, value);
        }

        public int Weight
        {
            get => _studentWeight;
            set => SetProperty(ref _studentWeight, value);
        }
        public DateTime Age
        {
            get => _studentAge;
            set => SetProperty(ref _studentAge, value);
        }
        public string Team
        {
            get => _studentTeam;
            set => SetProperty(ref _studentTeam, value);
        }

        public bool IsLeft
        {
            get => _studentIsLeft;
            set => SetProperty(ref _studentIsLeft, value);
        }

        /// <summary>
        /// In design mode this returns before anything is resolved, so the designer gets an
        /// instance with no repository, commands or Loaded hook.
        /// </summary>
        public EditStudentViewModel()
        {
            if (InDesignMode())
                return;

            _repository = Di.Get<IStudentRepository>();

            CancelCommand = new Command(CancelClicked);
            SaveCommand = new Command(SaveClicked);

            // Init runs on Loaded rather than in the constructor, after the navigator has had the
            // chance to set Arguments.
            Loaded = new Command(Init);
        }

        private void Init()
        {
            var args = (EditStudentArgs)Arguments;
            _student = _repository.Get(s
                => s.Id == args.StudentId)
                ?? new Student();

            StudentLastName = _student.LastName;
            StudentFirstName = _student.FirstName;
            // Height is stored as total inches; for example 70 gives feet (70 - 10) / 12 = 5 and
            // inches 70 % 12 = 10.
            HeightFeet = (_student.Height - (_student.Height % 12)) / 12;
            HeightInches = _student.Height % 12;
            Weight = _student.Weight;
            Team = _student.Team;
            // The birth month is stored as "MM/yyyy" text; an empty value defaults to the current
            // date, and text in any other shape makes ParseExact throw.
            Age = string.IsNullOrEmpty(_student.Age)
                ? DateTime.Now
                : DateTime.ParseExact(_student.Age, "MM/yyyy", CultureInfo.InvariantCulture);
            IsLeft = _student.IsLeft;

            Title = args.Title;
        }

        private void SaveClicked()
        {
            FillModel();
            // The backing field is set directly, so the change notification is raised by hand on
            // the next line.
            _errorMessage = Validate();
            OnPropertyChanged(nameof(ErrorMessage));
            // Only a save with no validation message writes and closes; otherwise the form stays
            // open showing the message.
            if (_errorMessage.IsEmpty())
            {
                SaveStudent();
                CloseView();
            }
        }

        private void SaveStudent()
        {
            _student.LastName = StudentLastName;
            _student.FirstName = StudentFirstName;
            // Reverses the split made in Init; for example 5 ft 10 in becomes 5 * 12 + 10 = 70.
            _student.Height = HeightFeet * 12 + HeightInches;
            _student.Weight = Weight;
            _student.Team = Team;
            // Only the month and year are kept, so the day of the chosen date is dropped.
            _student.Age = Age.ToString("MM/yyyy", CultureInfo.InvariantCulture);
            _student.IsLeft = IsLeft;

            _repository.Save(_student);
        }

        private void CancelClicked()
        {
            CloseView();
        }

        /// <summary>
        /// Reads FullName from the model rather than the form fields, so FillModel must run first
        /// for the check to see the current input.
        /// </summary>
        private string Validate()
        {
            if (_student.FullName.IsEmpty())
                return "First or Last name is required";
            return null;
        }

        /// <summary>
        /// Writes the form into _student before validation, so the edits stay on the model object
        /// even when validation then fails.
        /// </summary>
        private void FillModel()
        {
            _student.LastName = StudentLastName;
            _student.FirstName = StudentFirstName;
            _student.Height = HeightFeet * 12 + HeightInches;
            _student.Weight = Weight;
            _student.Team = Team;
            _student.Age = Age.ToString("MM/yyyy", CultureInfo.InvariantCulture);
            _student.IsLeft = IsLeft;
        }
    }

    /// <summary>
    /// Negates a bool in both directions so a two-way binding round-trips; any value that is not a
    /// bool, including null, passes through unchanged.
    /// </summary>
    public class BoolInverterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Invert(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Invert(value);
        }

        private static object Invert(object value)
        {
            if (value is bool b)
                return !b;
            return value;
        }
    }
}
