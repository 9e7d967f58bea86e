/*
 * Lets the user choose a USB camera, turn the live preview on or off, and set the default user
 * shift video time. Settings are read when the view loads, and the camera list is rebuilt from the
 * connected devices. Capture is restarted on the view's surface whenever video is on and the
 * selection or mode changes. Closing disconnects the camera, saves the settings and broadcasts
 * them through the dispatcher.
 */
using System.Collections.Generic;
using System.Linq;
using Golf.Acts;
using Golf.Apps;
using Golf.Core;
using Golf.VideoSdk;
using BrisaVo.App.Extensions;

namespace Golf.Views.VideoSetup
{
    public class VideoSetupViewModel : BaseViewModel
    {
        private ICameraDevice _selectedCameraDevice;
        private IList<ICameraDevice> _cameraDevices;
        private readonly ICamera _camera;
        IVideoSurface _surface;
        private string _message;
        private readonly AppSetting _setting;
        private bool _isVideoOn;
        private bool _videoButtonEnabled = true;
        private readonly BrisaVo.App.Acts.Store.IDispatcher _dispatcher;
        private int _defaultUserShiftVideoTime;
        public ICameraDevice SelectedCameraDevice
        {
            get => _selectedCameraDevice;
            set
            {
                // Choosing the same device again does nothing, while a real change restarts
                // capture when video is on.
                if (value == _selectedCameraDevice) return;
                SetProperty(ref _selectedCameraDevice, value);
                SelectDevice();
            }
        }

        public IList<ICameraDevice> CameraDevices
        {
            get => _cameraDevices;
            set => SetProperty(ref _cameraDevices, value);
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public bool IsVideoOn
        {
            get => _isVideoOn;
            set => SetProperty(ref _isVideoOn, value);
        }

        public bool VideoButtonEnabled
        {
            get => _videoButtonEnabled;
            set => SetProperty(ref _videoButtonEnabled, value);
        }

        public int DefaultUserShiftVideoTime
        {
            get => _defaultUserShiftVideoTime;
            set => SetProperty(ref _defaultUserShiftVideoTime, value);
        }

        public System.Windows.Input.ICommand SelectCurrentDevice { get; set; }
        public System.Windows.Input.ICommand CloseCommand { get; set; }
        public System.Windows.Input.ICommand ModeChangedCommand { get; set; }
        public System.Windows.Input.ICommand RefreshCommand { get; set; }

        public VideoSetupViewModel()
        {
            _camera = BrisaVo.App.Di.Get<ICamera>();
            _dispatcher = BrisaVo.App.Di.Get<BrisaVo.App.Acts.Store.IDispatcher>();
            SelectCurrentDevice = new Command(SelectDevice);
            CloseCommand = new Command(Close);
            ModeChangedCommand = new Command(ModeChanged);
            RefreshCommand = new Command(RefreshCameraList);
            _setting = AppSetting.Create();
            Loaded = new Command(Init);
        }

        private void Init()
        {
            IsVideoOn = _setting.IsVideoEnabled;
            DefaultUserShiftVideoTime = _setting.DefaultUserShiftVideoTime;
            // The view must be a VideoSetupView, and the surface has to be set before the list
            // refresh, because setting the selection there can already start capture on it.
            _surface = (VideoSetupView)View;
            RefreshCameraList(_setting.CameraName);
            if (IsVideoOn)
            {
                StartCapture();
            }
        }

        private void RefreshCameraList()
        {
            RefreshCameraList(SelectedCameraDevice?.Name);
        }

        private void RefreshCameraList(string cameraName)
        {
            CameraDevices = UsbCamera.GetDeviceList();
            // The name falls back from the given name to the current selection, and if no device
            // has that name, FirstOrDefault leaves the selection null.
            var name = cameraName ?? SelectedCameraDevice?.Name ?? "";
            SelectedCameraDevice = CameraDevices.FirstOrDefault(x => x.Name == name);
            // With no cameras the video button is disabled and a message is shown; otherwise both
            // are reset.
            if (CameraDevices.IsEmpty())
            {
                Message = "No Connected Camera";
                VideoButtonEnabled = false;
            }
            else
            {
                Message = "";
                VideoButtonEnabled = true;
            }
        }

        private void ModeChanged()
        {
            // Turning video on rescans the devices before starting capture, and turning it off
            // disconnects the camera and refreshes the panel so it repaints.
            if (IsVideoOn)
            {
                RefreshCameraList();
                StartCapture();
            }
            else
            {
                _camera.Disconnect();
                _surface.GetSurfaceControl().Refresh();
            }
        }

        private void SelectDevice()
        {
            if (IsVideoOn)
            {
                StartCapture();
            }
        }

        private void StartCapture()
        {
            var deviceName = SelectedCameraDevice?.Name;
            // Returns early when IsEmpty holds for the selected device name, as happens when
            // nothing is selected.
            if (deviceName.IsEmpty()) return;
            _camera.StartCapture(_surface, deviceName);
        }

        private void Close()
        {
            _camera.Disconnect();
            SaveSettings();
            CloseView();
        }

        private void SaveSettings()
        {
            _setting.CameraName = SelectedCameraDevice?.Name;
            // Video is saved as enabled only when it is on and a camera name was saved, so video
            // on with no camera selected saves as disabled.
            _setting.IsVideoEnabled = IsVideoOn && _setting.CameraName.IsNotEmpty();
            _setting.DefaultUserShiftVideoTime = DefaultUserShiftVideoTime;
            _setting.SaveVideo();
            // The saved settings are dispatched as an act so that other listeners can react to the
            // change.
            _dispatcher.Dispatch(new VideoSettingsChangedAct(_setting));
        }
    }
}
