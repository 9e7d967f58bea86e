/*
 * Extends the SDK device with a settings pack, a port string, cloning and disposal.
 */
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using System;

namespace BrisaVo.App.Devices
{
    public interface IMexDevice : IDevice, IDisposable
    {
        Settings.SettingsPack SettingsPack { get; set; }
        IMexDevice Clone();
        string Port { get; set; }
    }
}
