/*
 * Keeps one current measuring device (IMexDevice) running and swaps it as hardware is plugged in
 * or the app starts up. Physical devices come from the SDK port finder. A driver is either matched
 * from the list given to ReloadMxdFiles, by serial with a serial-less driver as fallback, or
 * loaded from an MXD file in the devices folder. Each selection path releases the old device
 * before assigning a new one, connects the new one if it is Disconnected or in Error, starts it,
 * sets _connected and dispatches DEVICE_CONNECTED. Composite setups join several ports with '|'
 * into one Port string.
 */
using System;
using BrisaVo.App;
using BrisaVo.App.Acts.Store;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;
using Golf.Model.Io;
using Golf.Model.Tools;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrisaVo.App.Devices;
using BrisaVo.App.Extensions;
using BrisaVo.App.Logs;
using BrisaVo.SDK;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using Golf.Bl.Acts;
using Golf.Bl.Apps.Stores;
using System.Management;
using System.Threading.Tasks;

namespace Golf.Bl.Devices
{
    public class LiveDevice : ILiveDevice
    {
        #region Private

        /// <summary>
        /// Lazy&lt;T&gt; without a factory builds the instance through the public parameterless
        /// constructor on first access to Instance, thread-safe by default.
        /// </summary>
        private static readonly Lazy<LiveDevice> _instance = new Lazy<LiveDevice>();

        private readonly IDispatcher _dispatcher;
        private readonly IDevicePortFinder _portFinder;
        private readonly ILogger _logger;

        /// <summary>
        /// Filled only by ReloadMxdFiles; GetDriver searches it, and composite mode uses its single
        /// entry.
        /// </summary>
        private readonly List<IMexDevice> _availableDrivers = new List<IMexDevice>();
        /// <summary>
        /// True from a successful start until ReleaseCurrent; GetFrames, ThrowLastError and
        /// CloneDevice return early while it is false.
        /// </summary>
        private bool _connected;
        private IMexDevice _current;
        /// <summary>
        /// Set as a side effect of GetAvailableDevices and read by SelectCurrent to choose
        /// composite or single mode; it is 0 until GetAvailableDevices first runs, which means
        /// single mode.
        /// </summary>
        private int _compositeDeviceCount;

        #endregion

        #region Public

        public static ILiveDevice Instance => _instance.Value;

        public LiveDevice()
        {
            _portFinder = SdkServiceLocator.DevicePortFinderFactory().Create(false);
            // Di must already hold IDispatcher and ILogger when Instance is first read.
            _dispatcher = Di.Get<IDispatcher>();
            _logger = Di.Get<ILogger>();
            #region dynamic plug/unplug device handler
            // The watcher runs on a thread-pool task so the constructor returns at once.
            Task.Run(() => WatchDeviceArrival());

            #endregion
        }

        private void WatchDeviceArrival()
        {
            ManagementEventWatcher watcher = null;
            WqlEventQuery query;
            // WMI query on Win32_DeviceChangeEvent filtered by EventType 2; matching events raise
            // EventArrived and reach watcher_EventArrived.
            query = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
            watcher = new ManagementEventWatcher();
            watcher.EventArrived += new EventArrivedEventHandler(watcher_EventArrived);
            watcher.Query = query;
            watcher.Start();
            // Blocks this pool thread until a matching event arrives; the handler registered above
            // is what triggers reselection.
            watcher.WaitForNextEvent();
        }

        private void watcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // Reselects only when nothing is current or the current device is not acquiring, so a
            // plug event does not interrupt a running capture.
            if (Current == null || Current.DeviceState != AcquisitionDeviceState.Acquiring)
            {
                UpdateDevice();
            }
        }
        /// <summary>
        /// Returns the devices usable now and, as a side effect, sets _compositeDeviceCount, which
        /// SelectCurrent depends on.
        /// </summary>
        public IEnumerable<DeviceLocation> GetAvailableDevices()
        {
            var tmp = _portFinder.Find().ToList();
            var result = new List<DeviceLocation>();

            //BEGIN: Dual device mode support
            if (_availableDrivers.Count == 1
                && _availableDrivers[0].Port.Contains('|')
                && tmp.Count == 2)
            {
                // Composite mode needs exactly one loaded driver whose port holds '|' and exactly
                // two found devices. Example: port "COM3|COM4" splits into 2 parts, so the count
                // is 2, and both devices are returned without driver matching.
                _compositeDeviceCount = _availableDrivers[0].Port.Split('|').Length;
                return tmp;
            }
            //END: Dual device mode support 

            _compositeDeviceCount = 1;
            // Single mode keeps a device only if GetDriver finds a driver for its serial code or a
            // serial-less fallback exists; with an empty driver list nothing is returned.
            foreach (var device in tmp)
            {
                var driver = GetDriver(device.SerialNumber.Code);
                if (driver == null)
                    continue;
                result.Add(device);
            }
            return result;
        }

        /// <summary>
        /// GetAvailableDevices runs first so SelectCurrent sees an updated composite count; with no
        /// devices the serial is null and SelectCurrent returns at once.
        /// </summary>
        public void UpdateDevice()
        {
            // it is selecting first device.
            SelectCurrent(GetAvailableDevices()?.FirstOrDefault()?.SerialNumber.Code);
        }
        

        /// <summary>
        /// Replaces the whole list; the current device is left alone, so the new list applies from
        /// the next selection.
        /// </summary>
        public void ReloadMxdFiles(List<IMexDevice> availableDrivers)
        {
            _availableDrivers.Clear();
            _availableDrivers.AddRange(availableDrivers);
        }

        /// <summary>
        /// Null or empty serialNumber returns with the current device untouched.
        /// </summary>
        public void SelectCurrent(string serialNumber)
        {
            if (String.IsNullOrEmpty(serialNumber)) return;

            //BEGIN: Dual device mode support 
            if (_compositeDeviceCount > 1)
            {
                // In composite mode serialNumber only has to be non-empty; the port list is read
                // fresh from the finder.
                var tmp = _portFinder.Find().ToList();
                // A count different from the composite count is only logged; selection goes on
                // with whatever ports were found.
                if (tmp.Count != _compositeDeviceCount)
                {
                    _logger.Log(string.Format(@"There should be exactly {0} devices for this setup,",
                        _compositeDeviceCount) +
                                string.Format(@" but now {0} devices connected.", tmp.Count));
                }
                // Already acquiring on the composite driver, so the capture keeps going.
                if (_availableDrivers.Count == 1 && Current == _availableDrivers[0] && IsAcquiring)
                {
                   return;
                }
                ReleaseCurrent();
                
                Current = _availableDrivers[0];
                // Ports are joined in finder order, e.g. COM3 and COM4 give "COM3|COM4".
                Current.Port = string.Join("|", tmp.Select(d => d.Port));
            }
            //END: Dual device mode support 
            else
            {
                var device = _portFinder.Find().FirstOrDefault(d => d.SerialNumber.ToString() == serialNumber);
                // Same port still acquiring means the device is already live; no restart.
                if (device != null && device.Port == Current?.Port && IsAcquiring)
                    return;
                // Release comes before the null checks, so a serial that is not connected, or has
                // no driver, leaves no current device.
                ReleaseCurrent();

                if (device == null)
                {
                    _logger.Log($"Device with serial number {serialNumber} not connected");
                    return;
                }

            
                var driver = GetDriver(device);
                if (driver == null)
                    return;


                Current = driver;
                Current.Port = device.Port;
            }
            // Only a Disconnected or Error device is connected again; any other state goes
            // straight to Start.
            if (Current.DeviceState == AcquisitionDeviceState.Disconnected || Current.DeviceState == AcquisitionDeviceState.Error)
            {
                Current.Connect();
            }

            Current.Start();
            // Set only after Start returns, so an exception from Connect or Start leaves the new
            // device as Current with _connected false.
            _connected = true;
            _dispatcher.Dispatch(Act.DEVICE_CONNECTED);
        }

        /// <summary>
        /// The selected device keeps running when it is selected again; one that stopped is
        /// connected anew.
        /// </summary>
        private bool IsAcquiring => Current?.DeviceState == AcquisitionDeviceState.Acquiring;

        /// <summary>
        /// Disconnects, clears _connected, dispatches DEVICE_DISCONNECTED and nulls Current; with
        /// nothing current it does nothing, so a second call sends no second event.
        /// </summary>
        private void ReleaseCurrent()
        {
            if (Current != null)
            {
                Stop();
                _connected = false;
                _dispatcher.Dispatch(Act.DEVICE_DISCONNECTED);
                Current = null;
            }
        }

        public IDataFrame[] GetFrames()
        {
            // Empty array rather than null while disconnected.
            if (!_connected) return new IDataFrame[0];
            return Current.GetAll();
        }

        public void ThrowLastError()
        {
            // Rethrows the exception the device stored, if any; nothing happens while
            // disconnected.
            if (!_connected) return;
            if (Current.LastError != null) throw Current.LastError;
        }

        public IMexDevice CloneDevice()
        {
            // Null while disconnected; Cal and ProductId are assigned after Clone so the copy
            // carries the current calibration and product id.
            if (!_connected) return null;
            var clone = (IMexDevice)Current.Clone();
            clone.Settings.Cal = Current.Settings.Cal;
            clone.GetDeviceInfo().ProductId = Current.GetDeviceInfo().ProductId;
            return clone;
        }

        /// <summary>
        /// Every check that can throw runs before ReleaseCurrent, so a MexException leaves the
        /// previous device in place.
        /// </summary>
        public void StartUpDevice2()
        {
            //
            // in V2 for 'sensor grip' we have one device which is a composite of 
            // two physical devices.
            //
            var tmp = _portFinder.Find().ToList();

            // More than two devices is only logged and the first two are used; fewer than two
            // throws.
            if (tmp.Count != 2)
            {
                _logger.Log(@"There should be exactly two devices for this setup," +
                            string.Format(@" but now {0} devices connected.", tmp.Count));
                if (tmp.Count < 2)
                    throw new MexException(new UserMessage(@"SensorGripBaseball needs two devices, but " + tmp.Count + @" are connected. Please contact our support service."));
            }
            //BaseBall 
            int triggerDevice, firstDevice;
            // Codes 1005 and 42 at positions 0 and 1 give firstDevice 0, triggerDevice 1; with 42
            // at position 0 the roles swap whatever position 1 holds. A non-numeric code makes
            // int.Parse throw.
            if (int.Parse(tmp[0].SerialNumber.Code) >= 1000)
            {
                firstDevice = 0; triggerDevice = 1;
            }
            else
            {
                firstDevice = 1; triggerDevice = 0;
            }
            _logger.Log($"FirstDevice = {firstDevice}, Serial = {tmp[firstDevice].SerialNumber.Code}  COM = {tmp[firstDevice].Port}");
            _logger.Log($"triggerDevice = {triggerDevice}, Serial = {tmp[triggerDevice].SerialNumber.Code}  COM = {tmp[triggerDevice].Port}");
            var mxdLoader = SdkServiceLocator.MxdFileLoader();

            var destinationPath = Di.Get<IFolder>().GetDevices();
            if (!Directory.Exists(destinationPath))
            {
                _logger.Log(@"No exists " + destinationPath);
                throw new MexException(new UserMessage(@"SensorGripBaseball can't find ''" + destinationPath + @"''. Please contact our support service."));
            }
            var tmpList = mxdLoader.GetList(destinationPath).ToList();
            if (tmpList.IsEmpty())
            {
                _logger.Log(@"Folder " + destinationPath + " is empty");
                throw new MexException(new UserMessage(@"SensorGripBaseball can't find any MXD file in ''" + destinationPath + @"''. Please contact our support service."));
            }
            // E.g. BAT_SN1005_42, matched as a substring of each listed name; the first hit wins.
            var mxdFileName = @"BAT_SN" + tmp[firstDevice].SerialNumber.Code + "_" + tmp[triggerDevice].SerialNumber.Code;
            var mxdFound = tmpList.FirstOrDefault(d => d.Name.Contains(mxdFileName));
            if (mxdFound == null)
            {
                _logger.Log($"can't find mxd file with the name ''{mxdFileName}''");
                throw new MexException(new UserMessage(@"SensorGripBaseball can't find MXD file with the name ''" + mxdFileName + @"''. Please contact our support service."));
            }
            //BaseBall 
            ReleaseCurrent();

            _logger.Log($"mxdFound = {mxdFound}");

            Current = mxdLoader.Load<IMexDevice>(mxdFound);
            // Port order follows the roles: first device, then trigger.
            Current.Port = tmp[firstDevice].Port + "|" + tmp[triggerDevice].Port;
          

            if (Current.DeviceState == AcquisitionDeviceState.Disconnected || Current.DeviceState == AcquisitionDeviceState.Error)
            {
                Current.Connect();
            }

            Current.Start();
            _connected = true;
            _dispatcher.Dispatch(Act.DEVICE_CONNECTED);
        }

        /// <summary>
        /// Missing folder, empty folder or no candidate file only log and return, leaving the
        /// current device as it was; more than one candidate throws.
        /// </summary>
        public void StartUpDevice()
        {
            //
            // in V2 for 'sensor grip' we have one device which is a composite of 
            // two physical devices.
            //
            var tmp = _portFinder.Find().ToList();
            var pid = 0;
            // Only the two SensorGrip app types pass; any other type throws
            // ArgumentOutOfRangeException before device work. appString only feeds user messages.
            var appCurrentType = Di.Get<IAppCurrent>().Type;
            var appString = "";
            switch (appCurrentType)
            {
                case AppCurrentType.SensorGripGolf: appString = "SensorGrip Golf"; break;
                case AppCurrentType.SensorGripBaseball: appString = "SensorGrip Baseball"; break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(appCurrentType), appCurrentType, null);
            }

            _logger.Log($"We found {tmp.Count} devices");

            for (var i = 0; i < tmp.Count; i++)
            {
                _logger.Log($"{i} device = {tmp[i].SerialNumber.Code}, port = {tmp[i].Port}");
            }
            var mxdLoader = SdkServiceLocator.MxdFileLoader();

            var destinationPath = Di.Get<IFolder>().GetDevices();
            if (!Directory.Exists(destinationPath))
            {
                _logger.Log(@"No exists " + destinationPath);
                return;
            }
            var tmpList = mxdLoader.GetList(destinationPath).ToList();
            if (tmpList.IsEmpty())
            {
                _logger.Log(@"Folder " + destinationPath + " is empty");
                return;
            }

            string mxdFileName = "";
            string portStr = "";
            int found = 0;
            for (int i = 0; i < tmpList.Count; i++)
            {
                var fileName = tmpList[i].Name;
                var thePort = "";
                var thePid = 0;
                _logger.Log("parsing " + fileName + " ...");
                // The first token must be CBAT, BBAT or CLUB. Example: tokens CBAT, SN1005, SN42
                // with devices 1005 on COM3 and 42 on COM4 give port "COM3|COM4".
                var nameParts = fileName.Split('_');
                if (nameParts[0].Equals("CBAT") == false &&
                    nameParts[0].Equals("BBAT") == false &&
                    nameParts[0].Equals("CLUB") == false)
                {
                    _logger.Log(" ... this file is not (BBAT|CBAT|CLUB) driverFile, next"); continue; // parse only driversFiles
                }
                var partIndex = 1;
                var part = partIndex < nameParts.Length ? nameParts[partIndex] : string.Empty;

                var error = 0;
                // Consecutive tokens starting with SN are serials; scanning stops at the first
                // token that does not, and later tokens are ignored.
                while (part.Length > 1 && part[0] == 'S' && part[1] == 'N')
                {
                    var serial = part.Substring(2);
                    var deviceFound = 0;
                    for (var j = 0; j < tmp.Count; j++)
                    {
                        // The serial goes through int.Parse and back, so SN0042 matches code 42; a
                        // non-numeric serial throws FormatException, which is not caught here.
                        if (int.Parse(serial).ToString() == tmp[j].SerialNumber.Code)
                        {
                            if (thePort.Length > 0) thePort += "|";
                            thePort += tmp[j].Port;
                            // The product id of the last matched device is kept.
                            thePid = tmp[j].ProductId;
                            deviceFound = 1;
                            break;
                        }
                    }
                    // One unconnected serial disqualifies the whole file.
                    if (deviceFound == 0)
                    {
                        error = 1;
                        _logger.Log(" ... device SN" + serial + " is not connected, skip this file");
                        break;
                    }
                    part = ++partIndex < nameParts.Length ? nameParts[partIndex] : string.Empty;
                }
                if (error == 1) continue;
                // partIndex still 1 means not one SN token was read.
                if (partIndex == 1)
                {
                    _logger.Log(" ... file has incorrect name (no SN section), skip this file"); continue;
                }
                _logger.Log(" ... OK. it is potential candidate");
                mxdFileName = fileName;
                portStr = thePort;
                pid = thePid;
                // The last candidate's name, ports and pid are kept; found counts all candidates.
                found++;
            }
            if (found == 0)
            {
                _logger.Log("can't find MXD file for connected device(s)");
                return;
            }
            // Two or more files fitting the connected devices throw rather than pick one.
            if (found > 1)
            {
                _logger.Log("we have many combinations of MXD file for connected device(s)");
                throw new MexException(new UserMessage(appString + @" has too many instances of MXD file for connected device(s). Please contact support team."));
            }
            // The first list entry whose name contains the chosen name is loaded.
            var mxdFound = tmpList.FirstOrDefault(d => d.Name.Contains(mxdFileName));

            if (mxdFound == null)
            {
                _logger.Log("can't find MXD file with the name " + mxdFileName);
                throw new MexException(new UserMessage(appString + @" can't find MXD file " + mxdFileName + ". Please contact support team."));
            }
            ReleaseCurrent();

            _logger.Log(string.Format("mxdFound = {0}", mxdFound));
            _logger.Log("portStr = " + portStr);

            Current = mxdLoader.Load<IMexDevice>(mxdFound);
            Current.Port = portStr;
            // Overwrites the loaded device's ProductId with the matched device's id before
            // connecting.
            Current.GetDeviceInfo().ProductId = pid;

            if (Current.DeviceState == AcquisitionDeviceState.Disconnected || Current.DeviceState == AcquisitionDeviceState.Error)
            {
                Current.Connect();
            }

            Current.Start();
            _connected = true;
            _dispatcher.Dispatch(Act.DEVICE_CONNECTED);
        }

        /// <summary>
        /// Only disconnects; Current and _connected stay as they are, unlike ReleaseCurrent.
        /// </summary>
        public void Stop()
        {
            Current?.Disconnect();
        }

        /// <summary>
        /// Empty; devices are started inside SelectCurrent and the two start-up methods.
        /// </summary>
        public void Start()
        {
        }

        private IMexDevice GetDriver(DeviceLocation device)
        {
            // SerialNumber.Empty becomes string.Empty, so such a device can match only a
            // serial-less driver.
            return GetDriver(device.SerialNumber == SerialNumber.Empty ? string.Empty : device.SerialNumber.ToString());
        }

        /// <summary>
        /// Exact serial match first, then the first driver whose serial is null or empty; an
        /// exception while reading device info is logged and gives null.
        /// </summary>
        private IMexDevice GetDriver(string deviceSerial)
        {
            try
            {
                var driver = _availableDrivers
                    .Find(d => deviceSerial == d.GetDeviceInfo()?.SerialNumber);
                return driver ?? _availableDrivers.Find(d => string.IsNullOrEmpty(d.GetDeviceInfo()?.SerialNumber));
            }
            catch (Exception e)
            {
                _logger.Log(e.Message);
                return null;
            }
        }
        
        public IMexDevice Current
        {
            get
            {
                // Each read of Current while the device is in Error adds a log line with its last
                // error.
                if (_current?.DeviceState == AcquisitionDeviceState.Error)
                {
                    _logger.Log(@"Device Error: " + _current.LastError.Message);
                }

                return _current;
            }
            private set => _current = value;
        }

        #endregion
    }
}
