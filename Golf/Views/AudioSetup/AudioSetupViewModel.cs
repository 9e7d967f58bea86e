/*
 * Backs an audio-input settings view. On creation it reads the stored microphone index, selects
 * that device on a new capture controller, and wires the Refresh, Save, Close and Loaded commands.
 * Save copies the controller's current device index back into the settings, persists it with
 * SaveAudio and then closes the view. One AppSetting instance serves the whole lifetime of the
 * view model.
 */
using Audio.Library.AudioDevices;
using Golf.Apps;
using Golf.Core;
using System.Windows.Input;

namespace Golf.Views.AudioSetup
{
    public class AudioSetupViewModel : BaseViewModel
    {
        private readonly AppSetting appSetting;
        private ICommand saveCommand;
        private ICommand closeCommand;
        private ICommand refreshCommand;
        private AudioCaptureDeviceController audioCaptureDeviceController;

        public AudioSetupViewModel()
        {
            this.appSetting = AppSetting.Create();
            this.AudioCaptureDeviceController = new AudioCaptureDeviceController();
            // The stored index is applied before any command can run, so the controller starts on
            // the saved choice.
            AudioCaptureDeviceController.SetCurrentDeviceByIndex(this.appSetting.MicrophoneIndex);
            this.RefreshCommand = new Command(this.Refresh);
            this.SaveCommand = new Command(this.Save);
            this.CloseCommand = new Command(this.Close);
            this.Loaded = new Command(this.OnLoaded);
        }

        public ICommand SaveCommand
        {
            get
            {
                return this.saveCommand;
            }
            set
            {
                this.saveCommand = value;
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                return this.closeCommand;
            }
            set
            {
                this.closeCommand = value;
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return this.refreshCommand;
            }
            set
            {
                this.refreshCommand = value;
            }
        }

        public AudioCaptureDeviceController AudioCaptureDeviceController
        {
            get
            {
                return this.audioCaptureDeviceController;
            }
            set
            {
                this.audioCaptureDeviceController = value;
            }
        }

        private void OnLoaded()
        {
            this.LoadSettings();
        }

        private void LoadSettings()
        {
            int microphoneIndex = this.appSetting.MicrophoneIndex;
        }

        /// <summary>
        /// The controller instance stays the same; the change notification for its property is what
        /// prompts bindings to read it again.
        /// </summary>
        private void Refresh()
        {
            this.AudioCaptureDeviceController.Refresh();
            this.OnPropertyChanged(nameof(this.AudioCaptureDeviceController));
        }

        /// <summary>
        /// The index is taken from the controller before SaveAudio persists it, and Close runs
        /// last, so the view stays open if saving throws.
        /// </summary>
        private void Save()
        {
            this.appSetting.MicrophoneIndex = this.AudioCaptureDeviceController.GetCurrentDeviceIndex();
            this.appSetting.SaveAudio();
            this.Close();
        }

        private void Close()
        {
            this.CloseView.Invoke();
        }
    }
}
