/*
 * The session details form: when the view loads it reads the record of the session that
 * SessionDetailsArgs names; the view edits its name, club, comment and video shift. Save writes the
 * record and closes the view, Cancel only closes.
 */
using System.Windows.Input;
using BrisaVo.App;
using Golf.Core;
using Golf.Model.Sessions;
using Golf.Repo.Sessions;

namespace Golf.SessionDetails
{
    public class SessionDetailsArgs
    {
        public string SessionId { get; set; }
    }

    public class SessionDetailsViewModel : BaseViewModel
    {
        private readonly ISessionRepository _repository;
        private SessionRecord _record;

        public ICommand SaveCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        public SessionRecord Record
        {
            get => _record;
            set => SetProperty(ref _record, value);
        }

        public SessionDetailsViewModel()
        {
            if (InDesignMode())
                return;

            _repository = Di.Get<ISessionRepository>();
            SaveCommand = new Command(SaveClicked);
            CancelCommand = new Command(() => CloseView());
            Loaded = new Command(Init);
        }

        private void Init()
        {
            Record = _repository.GetRecord(((SessionDetailsArgs)Arguments).SessionId);
        }

        private void SaveClicked()
        {
            _repository.Save(Record);
            CloseView();
        }
    }
}
