/*
 * Console entry that asks the Setup API to uninstall the driver package published from one .inf in
 * a fixed folder under the common application data directory, ignoring the result.
 */
using System;
using System.Runtime.InteropServices;

namespace driveruninstall
{
    class Program
    {
        [DllImport("Setupapi.dll", EntryPoint = "SetupUninstallOEMInf", SetLastError = false, CharSet = CharSet.Ansi, PreserveSig = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Boolean SetupUninstallOEMInf([In, MarshalAs(UnmanagedType.LPStr)] string InfFileName,[In]IntPtr Flags, [In]IntPtr Reserved);
        static string path = string.Empty;
        static void Main(string[] args)
        {
            path = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            // For example, "C:\ProgramData" plus this suffix gives the folder, and the .inf name
            // is appended on the next line.
            path += "\\Vendorly\\Batters\\Driver\\";
            SetupUninstallOEMInf(DriverUninstall.PublishedName(path+@"\BrisaVo_cdc.inf"), IntPtr.Zero, IntPtr.Zero);
        }
    }
}
