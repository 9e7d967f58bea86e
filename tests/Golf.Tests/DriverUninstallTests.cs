/*
 * Runs the built driver uninstall programs under Mono against a temp folder that acts as the
 * driver store, then checks which packages are left. Each package file holds only the name of the
 * .inf it was published from.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Golf.Tests
{
    public class DriverUninstallTests
    {
        /// <summary>A driver store whose packages oem1.inf, oem2.inf, ... were published from the given .inf files.</summary>
        static string Store(params string[] infs)
        {
            var store = Repo.TempDir();
            // Numbering starts at 1: Store("x.inf", "y.inf") writes oem1.inf holding "x.inf" and
            // oem2.inf holding "y.inf".
            for (var i = 0; i < infs.Length; i++) File.WriteAllText(Path.Combine(store, $"oem{i + 1}.inf"), infs[i]);
            return store;
        }

        /// <summary>
        /// Names are sorted so that the equality checks do not depend on directory order.
        /// </summary>
        static string[] Left(string dir) => Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n).ToArray();

        [Fact]
        public void ConsoleRemovesTheBoardDriverOnly()
        {
            var store = Store("other.inf", "BrisaVo_cdc.inf");
            // The store reaches the program only through SETUPAPI_DRIVER_STORE; it gets no
            // arguments.
            Repo.Mono(Repo.Built("driveruninstall", "driveruninstall.exe"), store);
            Assert.Equal(new[] { "oem1.inf" }, Left(store));
        }

        [Fact]
        public void InstallerRemovesTheDriversOfItsFolderAndCommitDeletesItsState()
        {
            var folder = Repo.TempDir();
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            foreach (var f in new[] { "a.inf", "b.inf", "sub/c.inf", "driveruninstall.InstallState" })
                File.WriteAllText(Path.Combine(folder, f), "");
            var store = Store("a.inf", "b.inf", "c.inf");

            Repo.Mono(Repo.Built("examples/UninstallHost", "UninstallHost.exe"), store, folder);

            // oem3.inf, from sub/c.inf, stays, so only the folder's top-level .inf files count.
            Assert.Equal(new[] { "oem3.inf" }, Left(store));
            Assert.False(File.Exists(Path.Combine(folder, "driveruninstall.InstallState")));
        }
    }
}
