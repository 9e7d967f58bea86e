/*
 * Backs the application settings screen: it loads the saved settings into bindable properties,
 * tracks which live devices act as the left and right board, and writes everything back on Save.
 * In Synergy mode, RefreshDevices gathers the connected serial numbers. SetupDevices then checks
 * that exactly two are present, clears stored board assignments that no longer match, and if
 * needed assigns boards by numeric serial order. Other modes just show the stored board values.
 * Choosing a device caches a DeviceLocation that SaveClicked later makes current, and replacing
 * MXD files reloads the device drivers and runs the device refresh again.
 */
using BrisaVo.App.Acts.Store;
using BrisaVo.App.Extensions;
using Golf.Apps;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Devices;
using Golf.Core;
using Golf.Model.Io;
using Golf.Tools;
using Golf.Views.MarkerLabels;
using Golf.Views.UploadMxd;
using Golf.Views.UploadSetup;
using Golf.Views.VideoSetup;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Acts = Golf.Acts;

namespace Golf.Views.AppSettings
{
    // inside the namespace, so that it comes before the program's class Golf.App
    using App = BrisaVo.App;

    public class AppSettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// SetupDevices sets exactly one of these two warnings, or an empty message when exactly
        /// two devices are counted.
        /// </summary>
        private const string NOT_TWO_DEVICES_WARNING = "Warning: you should have at least two devices for setup";
        private const string MORE_THAN_TWO_DEVICES_WARNING = "Warning: you should have exactly two devices for setup";
        /// <summary>
        /// Stored in _selectedDevice when there is no current device; it is compared by value and
        /// left out of the device count.
        /// </summary>
        private const string NOT_SELECTED = "Not Selected";

        private readonly IViewNavigator _viewNavigator;
        private string _selectedDevice;
        /// <summary>
        /// Set only by DeviceSelected when a matching available device is found; SaveClicked acts
        /// on it only when it is non-null.
        /// </summary>
        private DeviceLocation _selectedSerial;
        private readonly IDispatcher _dispatcher;
        private readonly Apps.AppSetting _appSettings;
        private bool _loopAuto;
        private bool _linearBg;
        private bool _nonLinerBg;
        public ICommand CancelCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand ChangeAutoMode { get; set; }
        public ICommand ChangeMarkersCommand { get; set; }
        public ICommand SetupVideoCommand { get; set; }
        public ICommand SetupUploadCommand { get; set; }
        public ICommand ReplaceMxdCommand { get; set; }
        public ICommand SwapDevices { get; set; }
        public ICommand SetLiner { get; set; }
        public ICommand SetNonLiner { get; set; }
        public List<string> DevicesConnected { get; set; }
        private readonly IAppCurrent _app;

        /// <summary>
        /// The setter writes the raw serial string straight to the field without SetProperty, then
        /// resolves it against the live devices.
        /// </summary>
        public string SelectedDevice
        {
            get => _selectedDevice;
            set 
            { 
                _selectedDevice = value;
                DeviceSelected(value);
            }
        }

        /// <summary>
        /// Computed from WarningMessage on each read and has no backing field; Hidden keeps the
        /// element's layout space reserved.
        /// </summary>
        public Visibility ShowWarning
        {
            get { return string.IsNullOrEmpty(WarningMessage) ? Visibility.Hidden : Visibility.Visible; }
        }

        private string _warningMessage = string.Empty;
        public string WarningMessage
        {
            get => _warningMessage;
            set
            {
                SetProperty(ref _warningMessage, value);
            }
        }


        /// <summary>
        /// Also derived from WarningMessage: assigning the two boards is enabled only while no
        /// warning is set.
        /// </summary>
        public bool TwoBoardsModeEnabled
        {
            get { return string.IsNullOrEmpty(WarningMessage); }
        }


        private string _rightBoardText = string.Empty;
        private string _leftBoardText = string.Empty;

        public string LeftBoardText
        {
            get => _leftBoardText;
            set => SetProperty(ref _leftBoardText, value);
        }

        public string RightBoardText
        {
            get => _rightBoardText;
            set => SetProperty(ref _rightBoardText, value);
        }

        public bool AutoMode
        {
            get => _loopAuto;
            set => SetProperty(ref _loopAuto, value);
        }

        public bool Linear
        {
            get => _linearBg;
            set => SetProperty(ref _linearBg, value);
        }
        public bool NonLinear
        {
            get => _nonLinerBg;
            set => SetProperty(ref _nonLinerBg, value); 
        }

        /// <summary>
        /// In the designer the constructor returns before any service is resolved, so every
        /// dependency stays null there.
        /// </summary>
        public AppSettingsViewModel()
        {
            if (InDesignMode())
                return;

            _viewNavigator = App.Di.Get<IViewNavigator>();
            _dispatcher = App.Di.Get<IDispatcher>();
            _appSettings = Golf.Apps.AppSetting.Create();
            _app = App.Di.Get<IAppCurrent>();

            CancelCommand = new Command(CancelClicked);
            SaveCommand = new Command(SaveClicked);
            ChangeMarkersCommand = new Command(ChangeMarkers);
            Loaded = new Command(Init);
            SetupVideoCommand = new Command(SetupVideo);
            SetupUploadCommand = new Command(SetupUpload);
            ReplaceMxdCommand = new Command(ReplaceMxd);
            ChangeAutoMode = new Command(ChangeAutoModeLoop);
            SwapDevices = new Command(SwapDevicesButton);

            // Linear and NonLinear both come from the single stored LinearBg flag and start as
            // opposites.
            AutoMode = _appSettings.AutoLoop;
            Linear = _appSettings.LinearBg;
            NonLinear = !_appSettings.LinearBg;

            // Runs the device check at construction, so the warning and board texts are filled in
            // from the start.
            RefreshDevices();
        }


        private void ChangeAutoModeLoop()
        {
            AutoMode = !AutoMode;
        }

        /// <summary>
        /// Swaps only the displayed texts; the stored settings change only when SaveClicked copies
        /// them back.
        /// </summary>
        private void SwapDevicesButton()
        {
            var tmp = LeftBoardText;
            LeftBoardText = RightBoardText;
            RightBoardText = tmp;
        }


        /// <summary>
        /// Compares the value with each available device's serial string and caches the first
        /// match. A value equal to the current device's serial is accepted without touching the
        /// cached location, so Save keeps any earlier choice. Any other value is treated as a
        /// disconnected device: the list is rebuilt and the user is asked to retry.
        /// </summary>
        private void DeviceSelected(string value)
        {
            foreach (var x in LiveDevice.Instance.GetAvailableDevices())
            {
                if (x.SerialNumber.ToString() == value)
                {
                    _selectedSerial = x;
                    return;
                }
            }
            ///check for sn parameter
            if (LiveDevice.Instance.Current?.GetSerialNumber() == value)
                return;

            RefreshDevices();
            MessageBox.Show("Device is disconnected, please try again.", "Device not found", MessageBoxButton.OK);
        }

        private void RefreshDevices()
        {
            // Outside Synergy no device list is built and SetupDevices is not run; the board texts
            // come straight from the settings.
            if (_app.Type != AppCurrentType.Synergy)
            {
                _selectedDevice = LiveDevice.Instance.Current?.GetSerialNumber() ?? NOT_SELECTED;
                LeftBoardText = _appSettings.LeftBoard;
                RightBoardText = _appSettings.RightBoard;
            }
            else
            {

                DevicesConnected = new List<string>();

                var devices = LiveDevice.Instance.GetAvailableDevices();
                DevicesConnected.AddRange(devices.Select(d => d.SerialNumber.ToString()).ToIList());
                _selectedDevice = LiveDevice.Instance.Current?.GetSerialNumber() ?? NOT_SELECTED;

                // With nothing selected and exactly one device attached, that device is made
                // current automatically, and its serial is then read back from LiveDevice rather
                // than assumed.
                if (_selectedDevice == NOT_SELECTED && DevicesConnected.Count == 1)
                {
                    LiveDevice.Instance.SelectCurrent(DevicesConnected[0]);
                    _selectedDevice = LiveDevice.Instance.Current?.GetSerialNumber() ?? NOT_SELECTED;
                }
                // A current device missing from the available list is still appended, so the list
                // and the count include it.
                if (_selectedDevice != NOT_SELECTED && !DevicesConnected.Contains(_selectedDevice))
                {
                    DevicesConnected.Add(_selectedDevice);
                }

                SetupDevices();                                
            }
        }

        /// <summary>
        /// Keeps stored board serials either null or present in DevicesConnected, then sets
        /// WarningMessage from the count. Example: with serials "20" and "5" and no stored boards,
        /// the numeric sort gives "5","20", so RightBoard becomes "5" and LeftBoard "20", and both
        /// are saved.
        /// </summary>
        void SetupDevices()
        {
            int totalDevices = 2;
            int connectedDevices = DevicesConnected.Count(d => d != NOT_SELECTED);

            // Each stale assignment is cleared and saved on its own, so a board that has
            // disconnected is forgotten even if the user later cancels.
            if (!DevicesConnected.Contains(_appSettings.LeftBoard))
            {
                _appSettings.LeftBoard = null;
                _appSettings.Save();
            }
            if (!DevicesConnected.Contains(_appSettings.RightBoard))
            {
                _appSettings.RightBoard = null;
                _appSettings.Save();
            }

            
            // With fewer than two devices, the current device is listed if it is missing and the
            // board texts keep their values.
            if (connectedDevices < totalDevices)
            {                
                if (!DevicesConnected.Contains(_selectedDevice) && _selectedDevice != NOT_SELECTED)
                    DevicesConnected.Add(_selectedDevice);

                WarningMessage = NOT_TWO_DEVICES_WARNING;
            }
            else if (connectedDevices > totalDevices)
            {
                WarningMessage = MORE_THAN_TWO_DEVICES_WARNING;
                // else -> use left/right board's previous values                    
            }
            else
            {
                WarningMessage = string.Empty;

                // After the clearing above, a stored board missing from the list is null, so when
                // this test fails the next branch assigns both boards afresh.
                if (DevicesConnected.Contains(_appSettings.LeftBoard) && DevicesConnected.Contains(_appSettings.RightBoard))
                {
                    LeftBoardText = _appSettings.LeftBoard;
                    RightBoardText = _appSettings.RightBoard;
                }
                else if (string.IsNullOrEmpty(_appSettings.LeftBoard) || string.IsNullOrEmpty(_appSettings.RightBoard))
                {
                    DevicesConnected.Sort(comparer);

                    _appSettings.RightBoard = DevicesConnected[0];
                    _appSettings.LeftBoard = DevicesConnected[1];
                    LeftBoardText = _appSettings.LeftBoard;
                    RightBoardText = _appSettings.RightBoard;

                    _appSettings.Save();
                }
            }
        }
        /// <summary>
        /// Orders serials numerically, so "5" sorts before "20"; int.Parse throws FormatException
        /// for a serial that is not an integer, so serials compared here must be numeric.
        /// </summary>
        private int comparer(string x, string y)
        {
            return int.Parse(x).CompareTo(int.Parse(y));
        }

        /// <summary>
        /// With the dialog extension the reload runs in the close callback; the plain navigator
        /// path shows the same dialog without reloading drivers.
        /// </summary>
        private void ReplaceMxd()
        {
            if (_viewNavigator is IViewNavigatorDialogExtension viewNav)
            {
                viewNav.ShowDialog<UploadMxdViewModel>(null, t =>
                {
                    // If both sources are blank, nothing was uploaded and the reload is skipped.
                    if (string.IsNullOrWhiteSpace(t.SourceLeft) && string.IsNullOrWhiteSpace(t.SourceRight))
                        return;

                    viewNav.RefreshMainView();

                    var mxdLoader = SdkServiceLocator.MxdFileLoader();
                    var devicePath = App.Di.Get<IFolder>().GetDevices();

                    // The folder is created if it is absent, so GetList has a directory to read.
                    if (!Directory.Exists(devicePath))
                        Directory.CreateDirectory(devicePath);

                    // Each MXD file found is loaded as a device driver and handed to LiveDevice
                    // before RefreshDevices rebuilds the device list.
                    var mxdDevices = mxdLoader
                        .GetList(devicePath)
                        .Select(driver => mxdLoader.Load<App.Devices.IMexDevice>(driver)).ToList();

                    LiveDevice.Instance.ReloadMxdFiles(mxdDevices);

                    RefreshDevices();
                });
                return;
            }
            _viewNavigator.ShowDialog<UploadMxdViewModel>();
        }
        private void Init()
        {
        }

        private void SetupVideo()
        {
            _viewNavigator.ShowDialog<VideoSetupViewModel>();
        }

        private void SetupUpload()
        {
            _viewNavigator.ShowDialog<UploadSetupViewModel>();
        }

        private void ChangeMarkers()
        {
            _viewNavigator.ShowDialog<MarkerLabelListViewModel>();
        }

        /// <summary>
        /// A device chosen through SelectedDevice is made current first and the app switches to
        /// device setup mode; then the displayed values are saved and the view closes.
        /// </summary>
        private void SaveClicked()
        {
            if (_selectedSerial != null)
            {
                LiveDevice.Instance.SelectCurrent(_selectedSerial.SerialNumber.ToString());
                _dispatcher.Dispatch(new Acts.ChangeModeAct(AppMode.SetupDevices));
            }
            _appSettings.LinearBg = _linearBg;
            _appSettings.LeftBoard = LeftBoardText;
            _appSettings.RightBoard = RightBoardText;
            _appSettings.AutoLoop = AutoMode;
            _appSettings.Save();

            CloseView();
        }

        /// <summary>
        /// Closes without saving, though SetupDevices may already have saved cleared or
        /// auto-assigned boards.
        /// </summary>
        private void CancelClicked()
        {
            CloseView();
        }


    }
}
