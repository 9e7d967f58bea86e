/*
 * Edits the upload settings held in the UploadConfig from the container. On load, the paused flag,
 * the ready time in seconds and the server URL are copied into bound properties. Save writes them
 * back and closes the view.
 */
using System.Windows.Input;
using Golf.Core;
using Golf.Upload.Configs;
using BrisaVo.App;

namespace Golf.Views.UploadSetup
{
    public class UploadSetupViewModel : BaseViewModel
    {
        public ICommand CancelCommand { get; set; }
        public ICommand SaveCommand { get; set; }

        private string _serverUrl;
        public string ServerUrl
        {
            get => _serverUrl;
            set => SetProperty(ref _serverUrl, value);
        }

        private int _readyTime;
        public int ReadyTime
        {
            get => _readyTime;
            set => SetProperty(ref _readyTime, value);
        }
        private bool _isPaused;
        public bool IsPaused
        {
            get => _isPaused;
            set => SetProperty(ref _isPaused, value);
        }
        private readonly UploadConfig _config;

        public UploadSetupViewModel()
        {
            // In the designer nothing is set up, so the config and the commands stay null.
            if (InDesignMode()) return;
            _config = Di.Get<UploadConfig>();
            CancelCommand = new Command(CancelClicked);
            SaveCommand = new Command(SaveClicked);
            Loaded = new Command(Init);
        }

        private void Init()
        {
            IsPaused = _config.IsPaused;
            ReadyTime = _config.SessionReadyTimeSec;
            ServerUrl = _config.ServerUrl;
        }

        private void SaveClicked()
        {
            _config.IsPaused = IsPaused;
            _config.SessionReadyTimeSec = ReadyTime;
            _config.ServerUrl = ServerUrl;
            CloseView();
        }

        /// <summary>
        /// Cancel leaves the config untouched, because values only reach it in SaveClicked.
        /// </summary>
        private void CancelClicked()
        {
            CloseView();
        }
    }
}
