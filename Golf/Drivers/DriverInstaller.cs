/*
 * Installs the board's USB driver: its .inf, in the driver folder that driveruninstall removes it
 * from, is copied into the driver store through Windows' Setup API. A missing file or a failure
 * (also where there is no Setup API) is ignored.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Golf.Drivers
{
    public static class DriverInstaller
    {
        private const int SPOST_PATH = 1;

        [DllImport("Setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetupCopyOEMInf(string sourceInfFileName, string oemSourceMediaLocation,
            int oemSourceMediaType, int copyStyle, StringBuilder destinationInfFileName,
            int destinationInfFileNameSize, IntPtr requiredSize, IntPtr destinationInfFileNameComponent);

        public static void TryInstall()
        {
            try
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "Vendorly", "Batters", "Driver");
                var inf = Path.Combine(folder, "BrisaVo_cdc.inf");
                if (File.Exists(inf))
                    SetupCopyOEMInf(inf, folder, SPOST_PATH, 0, null, 0, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception)
            {
                // the start goes on without the driver
            }
        }
    }
}
