/*
 * Custom installer action that setup runs at each lifecycle step. Every override wraps its base
 * call in a catch-all, so no failure here can stop setup. Uninstall and OnCommitting both take the
 * folder holding this assembly from the "assemblypath" context parameter. Uninstall force-removes
 * each driver package whose .inf file sits in that folder, and OnCommitting deletes this
 * installer's saved state file from that folder before the base commit.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.ComponentModel;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace driveruninstall
{
	[System.ComponentModel.RunInstaller(true)]
    public partial class DriverUninstall : Installer
    {
        /// <summary>
        /// Flag values passed to SetupUninstallOEMInf; SUOI_FORCEDELETE removes the package even if
        /// a device still uses it.
        /// </summary>
        public enum SetupUoInfFlags : uint
        {
            NONE = 0x00000000,
            SUOI_FORCEDELETE = 0x00000001
        };
        public DriverUninstall()
        {
            InitializeComponent();
        }

        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public override void Install(IDictionary stateSaver)
        {            
            try
            {
                base.Install(stateSaver);
            }catch (Exception) { /*ignore and te installer can nevr block*/ }
        }

        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public override void Commit(IDictionary savedState)
        {           
            try
            {
                base.Commit(savedState);
            }catch (Exception) { /*ignore and te installer can nevr block*/ }
        }

        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public override void Rollback(IDictionary savedState)
        {           
            try
            {
                base.Rollback(savedState);
            }catch (Exception) { /*ignore and te installer can nevr block*/ }
        }

        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public override void Uninstall(IDictionary savedState)
        {           
            string path = Context.Parameters["assemblypath"];            
           
            // Cuts the path at the last backslash to get the folder, e.g.
            // "C:\App\driveruninstall.dll" becomes "C:\App".
            path = path.Substring(0, path.LastIndexOf('\\'));
            try
            {
                base.Uninstall(savedState);
                
                // The base uninstall runs first; then only .inf files directly in the folder are
                // matched, not those in subfolders.
                var files = System.IO.Directory.GetFiles(path, "*.inf");

                if (files.Length == 0)
                {
                    return;
                }

                foreach (var file in files)
                {
                    // Passes the name the package was published under, e.g. "oem12.inf"; the
                    // Boolean result is discarded, so a failed removal moves on to the next file.
                    SetupUninstallOEMInf(PublishedName(file), SetupUoInfFlags.SUOI_FORCEDELETE, IntPtr.Zero);
                }

            }catch (Exception) { /*ignore and te installer can nevr block*/ }
        }

        [SecurityPermissionAttribute(SecurityAction.Demand)]
        protected override void OnCommitting(IDictionary savedState)
        {           
            try
            {
                string path = Context.Parameters["assemblypath"];              

                path = path.Substring(0, path.LastIndexOf('\\'));
                // The state file is deleted before base.OnCommitting runs, and the existence check
                // skips deletion when the file is absent.
                if (File.Exists(System.IO.Path.Combine(path, "driveruninstall.InstallState")))
                {
                    File.Delete(System.IO.Path.Combine(path, "driveruninstall.InstallState"));
                }

                base.OnCommitting(savedState);
            } catch (Exception) { /*ignore and te installer can nevr block*/ }
        }

        [DllImport("Setupapi.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool SetupUninstallOEMInf(string InfFileName, SetupUoInfFlags Flags, IntPtr Reserved);

        [DllImport("Setupapi.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool SetupCopyOEMInf(string SourceInfFileName, string OEMSourceMediaLocation, uint OEMSourceMediaType,
            uint CopyStyle, StringBuilder DestinationInfFileName, int DestinationInfFileNameSize, IntPtr RequiredSize, IntPtr DestinationInfFileNameComponent);

        /// <summary>
        /// The name (e.g. "oem12.inf") under which the driver package of the given .inf file was
        /// published, which is what SetupUninstallOEMInf takes; null where it is not installed.
        /// SP_COPY_REPLACEONLY (2) looks the package up and installs nothing new.
        /// </summary>
        internal static string PublishedName(string infPath)
        {
            var published = new StringBuilder(260);
            return SetupCopyOEMInf(infPath, null, 0, 2, published, published.Capacity, IntPtr.Zero, IntPtr.Zero)
                ? Path.GetFileName(published.ToString()) : null;
        }
    }
}
