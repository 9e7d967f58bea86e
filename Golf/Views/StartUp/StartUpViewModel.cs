/*
 * Drives the startup screen: when the view loads, the startup work runs on a worker thread, and
 * the main shell opens once that work succeeds and at least 1.8 seconds have passed. The startup
 * work registers keyboard shortcuts, then branches on the application type from the DI container.
 * The sensor-grip types ensure a Guest student exists and start the device, while the other types
 * load MXD driver files, ensure a Guest student and select a board. After that branch, marker
 * labels are seeded or merged, video settings are broadcast, chart axes are configured and the
 * upload monitor starts. An exception anywhere shows an error dialog and requests shutdown, and
 * the shell is then not opened.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Input;
using Golf.Acts;
using Golf.Bl.Acts;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Devices;
using Golf.Bl.Tools;
using Golf.Chart;
using Golf.Chart.Intervals;
using Golf.Core;
using Golf.Drivers;
using Golf.Model;
using Golf.Model.Configs;
using Golf.Model.Io;
using Golf.Repo.Students;
using Golf.Tools;
using Golf.Upload;
using BrisaVo.App.Acts.Store;
using BrisaVo.App.Extensions;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Exceptions;
using Golf.Apps;
using Golf.Player;
using Golf.Repo.Markers;
using Golf.Shell;
using Golf.Tools.MessageDialogView;
using Golf.Views.UploadMxd;
using BrisaVo.App.Devices;
using File = System.IO.File;

namespace Golf.Views.StartUp
{
    public class StartUpViewModel : BaseViewModel
    {
        #region Properties

        #region CurrentAppVersion (states)

        private string _currentAppVersion;

        public string CurrentAppVersion
        {
            get => _currentAppVersion;
            private set => SetProperty(ref _currentAppVersion, value);
        }

        #endregion

        #endregion

        #region Constructor

        public StartUpViewModel()
        {
            // The version string is read once here, for display.
            _currentAppVersion = global::BrisaVo.App.Di.Get<IAppCurrent>().Version;

            UpdateAll();

            Loaded = new Command(StartApp);
        }

        #endregion

        #region Methods

        private void StartApp()
        {
            // Initialize runs off the UI thread, and the delay sets a minimum display time: a 0.5
            // s init opens the shell after about 1.8 s, while a 3 s init opens it as soon as init
            // ends.
            var backgroundTask = Task.Run(Initialize);
            var delayTask = Task.Delay(1800);
            Task.WhenAll(backgroundTask, delayTask).ContinueWith(t =>
            {
                // Result is false when Initialize caught an error and already requested shutdown,
                // so the shell is skipped.
                if (backgroundTask.Result)
                    ShowShell();
            });
        }

        private bool Initialize()
        {
            try
            {
                SetupKeys();
                var appCurrentType = global::BrisaVo.App.Di.Get<IAppCurrent>().Type;
                switch (appCurrentType)
                {
                    case AppCurrentType.SensorGripBaseball:
                        ResetGuestSensorGripBaseball();
                        ConnectDevice();
                        break;
                    case AppCurrentType.SensorGrip:
                        ResetGuestSensorGripGolf();
                        ConnectDevice();
                        break;
                    case AppCurrentType.Pitcher:
                    case AppCurrentType.GolfAndPitcher:
                    case AppCurrentType.GolfAndMobile:
                    case AppCurrentType.MobileOnly:
                        LoadMxdFile();
                        ResetGuestDefaultApp();
                        break;
                    default:
                        // An unknown type falls into the catch below, which ends in an error
                        // dialog and shutdown.
                        throw new ArgumentOutOfRangeException(nameof(appCurrentType), appCurrentType, null);
                }

                // These steps run after the type branch, and only if that branch did not throw.
                ResetMarkers(appCurrentType);
                UploadVideoSettings();
                InitChartConfig();

                var player = global::BrisaVo.App.Di.Get<ISessionPlayer>();
                var studentRepo = global::BrisaVo.App.Di.Get<IStudentRepository>();
                var appController = new AppController(player);
                var monitor = global::BrisaVo.App.Di.Get<IUploadMonitor>();
                // Starting the monitor is the last step, so it begins only after all of the setup
                // above has succeeded.
                monitor.Start();
                return true;
            }
            catch (Exception e)
            {
                // The error is reported and shutdown is requested from the worker thread;
                // returning false keeps StartApp from showing the shell.
                global::BrisaVo.App.Di.Get<Golf.Tools.MessageDialogView.IMessageDialog>().Error(e);
                global::BrisaVo.App.Di.Get<Golf.Core.IViewNavigator>().ShutDown();
                return false;
            }
        }

        private void InitChartConfig()
        {
            var generator = new AxisDistributorGenerator();
            // Both axis kinds use the same first and last step values and differ only in the
            // middle one.
            GolfConfig.Chart.TimeAxisDistributors = generator.Generate(1e-5, 2e-5, 5e-5);
            GolfConfig.Chart.PercentAxisDistributors = generator.Generate(1e-5, 2.5e-5, 5e-5);
        }

        private void UploadVideoSettings()
        {
            var appSetting = Golf.Apps.AppSetting.Create();
            // Broadcasts the stored settings as a change act so that listeners receive them at
            // startup.
            global::BrisaVo.App.Di.Get<IDispatcher>().Dispatch(new VideoSettingsChangedAct(appSetting));
        }

        private void ShowShell()
        {
            var navigator = global::BrisaVo.App.Di.Get<IViewNavigator>();
            // Opening the main window and closing this view are sent to the UI thread, because
            // this runs from a task continuation.
            global::BrisaVo.App.Di.Get<IUiThread>().Execute(() =>
            {
                navigator.ShowMainWindow<ShellViewModel>();

                CloseView.Invoke();
            });
        }

        private void LoadMxdFile()
        {
            var mxdLoader = SdkServiceLocator.MxdFileLoader();
            var driversFolder = global::BrisaVo.App.Di.Get<IFolder>().GetDevices();
            // Creating the folder first lets GetList scan it even on a first run.
            if (!Directory.Exists(driversFolder))
                Directory.CreateDirectory(driversFolder);

            var driverFiles = mxdLoader.GetList(driversFolder);
            // With no files found, an upload dialog is shown on the UI thread, and its callback
            // adds the chosen right and left sources, skipping blank paths.
            if (driverFiles.IsEmpty())
            {
                var navigator = global::BrisaVo.App.Di.Get<IViewNavigator>() as IViewNavigatorDialogExtension;
                global::BrisaVo.App.Di.Get<IUiThread>().Execute(() => navigator?.ShowDialog<UploadMxdViewModel>(null,
                    t =>
                    {
                        if (!string.IsNullOrWhiteSpace(t.SourceRight))
                            driverFiles.Add(new MxdFileSource(t.SourceRight));
                        if (!string.IsNullOrWhiteSpace(t.SourceLeft))
                            driverFiles.Add(new MxdFileSource(t.SourceLeft));
                    }));
            }

            // If the list is still empty at this point, startup fails with a user-facing message,
            // which Initialize reports before shutting down.
            if (driverFiles.IsEmpty())
                throw new MexException(new UserMessage(
                    $"BrisaVo can't find any MXD file in '{driversFolder}'. Please contact our support service."));

            // Each source is loaded as a device description before the driver install attempt and
            // the device reload.
            var mxds = driverFiles.Select(driver => mxdLoader.Load<IMexDevice>(driver)).ToList();
            Drivers.DriverInstaller.TryInstall();

            LiveDevice.Instance.ReloadMxdFiles(mxds);
        }

        private void SetupKeys()
        {
            var dispatcher = global::BrisaVo.App.Di.Get<IDispatcher>();

            var shortCutHandler = global::BrisaVo.App.Di.Get<IShortCutHandler>();

            // Return stamps the marker with the current time at the moment the key is handled.
            shortCutHandler.Register(Key.Return, () => { dispatcher.Dispatch(new AddNextMarkerCommand(DateTime.Now)); });
            shortCutHandler.Register(Key.Left, Act.DRAW_PREV);
            shortCutHandler.Register(Key.Right, Act.DRAW_NEXT);

            shortCutHandler.Register(Key.Oem4, new AddCropMarkerCommand(MarkerLabel.StartCrop));
            shortCutHandler.Register(Key.Oem6, new AddCropMarkerCommand(MarkerLabel.FinishCrop));

            shortCutHandler.Register(Key.OemPlus, ModifierKeys.Control, ChartChangeZoomCommand.CreateZoomIn());
            shortCutHandler.Register(Key.OemMinus, ModifierKeys.Control, ChartChangeZoomCommand.CreateZoomOut());

            // Registers both the top-row digit and the numpad digit for each number from 0 to 9,
            // relying on each key range being contiguous in the Key enum, so Key.D0 + 3 is Key.D3.
            for (var keyNumber = 0; keyNumber < 10; keyNumber++)
            {
                // The copy is needed because a for-loop variable is shared across iterations, so
                // lambdas capturing keyNumber would all see 10.
                var number = keyNumber;
                shortCutHandler.Register(Key.D0 + keyNumber,
                    () => dispatcher.Dispatch(new MarkerKeyPressedAct(number, DateTime.Now)));
                shortCutHandler.Register(Key.NumPad0 + keyNumber,
                    () => dispatcher.Dispatch(new MarkerKeyPressedAct(number, DateTime.Now)));
            }

            shortCutHandler.Register(Key.Escape, Act.IMPACT_KEY_PRESSED);
        }

        private void ConnectDevice()
        {
            LiveDevice.Instance.StartUpDevice();
        }

        private void ResetGuestDefaultApp()
        {
            var studentRepo = global::BrisaVo.App.Di.Get<IStudentRepository>();

            // Reuses an existing Guest record or else creates and saves one, then dispatches it as
            // the selected student.
            var guest = studentRepo.Get(x => x.FullName == "Guest");

            if (guest == null)
            {
                guest = new Student { FirstName = "Guest" };
                studentRepo.Save(guest);
            }

            global::BrisaVo.App.Di.Get<IDispatcher>().Dispatch(new StudentSelectedAct(guest));
            TrySelectDevice(guest);
        }

        private static void TrySelectDevice(Student guest)
        {
            var appSetting = Golf.Apps.AppSetting.Create();
            LiveDevice.Instance.SelectCurrent(guest.IsLeft ? appSetting.LeftBoard : appSetting.RightBoard);
            // If selecting the board left no current device, UpdateDevice is called as a further
            // attempt.
            if (LiveDevice.Instance.Current == null) LiveDevice.Instance.UpdateDevice();
        }

        private void ResetGuestSensorGripBaseball()
        {
            var studentRepo = global::BrisaVo.App.Di.Get<IStudentRepository>();

            // Same Guest lookup and dispatch as for the default app types, but without selecting a
            // board.
            var guest = studentRepo.Get(x => x.FullName == "Guest");

            if (guest == null)
            {
                guest = new Student { FirstName = "Guest" };
                studentRepo.Save(guest);
            }

            global::BrisaVo.App.Di.Get<IDispatcher>().Dispatch(new StudentSelectedAct(guest));
        }

        private void ResetGuestSensorGripGolf()
        {
            var studentRepo = global::BrisaVo.App.Di.Get<IStudentRepository>();

            // Same Guest lookup and dispatch as the baseball variant.
            var guest = studentRepo.Get(x => x.FullName == "Guest");
            if (guest == null)
            {
                guest = new Student { FirstName = "Guest" };
                studentRepo.Save(guest);
            }

            global::BrisaVo.App.Di.Get<IDispatcher>().Dispatch(new StudentSelectedAct(guest));
        }

        private void ResetMarkers(AppCurrentType type)
        {
            var repo = global::BrisaVo.App.Di.Get<IMarkerLabelRepository>();
            var defaultMarkers = repo.Get();
            // The stored list counts as unset when it is empty or when no label has a shortcut,
            // and in that case it is replaced with the default list for the type.
            if (defaultMarkers.IsEmpty() || defaultMarkers.All(x => x.ShortCut == 0))
            {
                switch (type)
                {
                    case AppCurrentType.SensorGripBaseball:
                        repo.Save(MarkerLabel.GetDefaultListSensorGripBaseball());
                        break;
                    case AppCurrentType.SensorGrip:
                        repo.Save(MarkerLabel.GetDefaultListSensorGripGolf());
                        break;
                    case AppCurrentType.Pitcher:
                        repo.Save(MarkerLabel.GetDefaultListPitcher());
                        break;
                    case AppCurrentType.GolfAndPitcher:
                    case AppCurrentType.GolfAndMobile:
                    case AppCurrentType.MobileOnly:
                        repo.Save(MarkerLabel.GetDefaultList());
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(type), type, null);
                }

                return;
            }

            // Otherwise, only the sensor-grip types change anything: defaults whose Name is
            // missing are appended, and stored labels, including edited shortcuts, are kept.
            switch (type)
            {
                case AppCurrentType.SensorGripBaseball:
                    var defaultMarkersSensorGripBaseball = MarkerLabel.GetDefaultListSensorGripBaseball();
                    var listSensorGripBaseballChanged = false;
                    // With stored labels A and B and defaults B and C, only C is appended and the
                    // list is saved; if nothing is appended, nothing is saved.
                    foreach (var marker in defaultMarkersSensorGripBaseball)
                    {
                        var oldMarker = defaultMarkers.FirstOrDefault(x => x.Name == marker.Name);
                        if (oldMarker == null)
                        {
                            defaultMarkers.Add(marker);
                            listSensorGripBaseballChanged = true;
                        }
                    }

                    if (listSensorGripBaseballChanged)
                        repo.Save(defaultMarkers);
                    break;
                case AppCurrentType.SensorGrip:
                    var defaultMarkersSensorGripGolf = MarkerLabel.GetDefaultListSensorGripGolf();
                    var listSensorGripGolfChanged = false;
                    foreach (var marker in defaultMarkersSensorGripGolf)
                    {
                        var oldMarker = defaultMarkers.FirstOrDefault(x => x.Name == marker.Name);
                        if (oldMarker == null)
                        {
                            defaultMarkers.Add(marker);
                            listSensorGripGolfChanged = true;
                        }
                    }

                    if (listSensorGripGolfChanged)
                        repo.Save(defaultMarkers);
                    break;
                // The other known types leave stored labels exactly as they are.
                case AppCurrentType.Pitcher:
                    break;
                case AppCurrentType.GolfAndPitcher:
                    break;
                case AppCurrentType.GolfAndMobile:
                    break;
                case AppCurrentType.MobileOnly:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        #endregion
    }
}
