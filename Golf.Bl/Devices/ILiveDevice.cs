/*
 * Contract over attached devices. It lists available locations, selects one by serial number as
 * Current, starts and stops it, returns its frames, reloads MXD files and rethrows a stored error
 * through ThrowLastError.
 */
using System.Collections.Generic;
using BrisaVo.App.Devices;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;

namespace Golf.Bl.Devices
{
    public interface ILiveDevice
    {
        void ReloadMxdFiles(List<IMexDevice> devices);

        IDataFrame[] GetFrames();

        void ThrowLastError();

        IMexDevice CloneDevice();

        IMexDevice Current { get; }

        void Stop();

        void Start();

        void SelectCurrent(string serialNumber);

        IEnumerable<DeviceLocation> GetAvailableDevices();

        void UpdateDevice();
        void StartUpDevice();
    }
}
