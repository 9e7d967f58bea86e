/*
 * Example host for the DriverUninstall installer: does the Windows installer's part and no more.
 * It gives the installer an install context whose assembly path lies in the folder named by the
 * first argument, calls Uninstall, then Commit. Mono's Installer.Commit does not raise
 * OnCommitting as the .NET Framework's does, so the host raises it first.
 */
using System.Collections;
using System.Configuration.Install;
using System.Reflection;
using driveruninstall;

class UninstallHost
{
    static void Main(string[] args)
    {
        var installer = new DriverUninstall { Context = new InstallContext() };
        installer.Context.Parameters["assemblypath"] = args[0] + "\\driveruninstall.exe";
        var state = new Hashtable();
        installer.Uninstall(state);
        typeof(Installer).GetMethod("OnCommitting", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installer, new object[] { state });
        installer.Commit(state);
    }
}
