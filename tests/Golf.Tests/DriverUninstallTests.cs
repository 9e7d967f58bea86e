using System.IO;
using System.Linq;
using Xunit;

namespace Golf.Tests
{
    public class DriverUninstallTests
    {
        static string Store(params string[] infs)
        {
            var store = Repo.TempDir();
            foreach (var inf in infs) File.WriteAllText(Path.Combine(store, inf), "");
            return store;
        }

        static string[] Left(string dir) => Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n).ToArray();

        [Fact]
        public void ConsoleRemovesTheBoardDriverOnly()
        {
            var store = Store("BrisaVo_cdc.inf", "other.inf");
            Repo.Mono(Repo.Built("002_driveruninstall", "driveruninstall.exe"), store);
            Assert.Equal(new[] { "other.inf" }, Left(store));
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

            Assert.Equal(new[] { "c.inf" }, Left(store));
            Assert.False(File.Exists(Path.Combine(folder, "driveruninstall.InstallState")));
        }
    }
}
