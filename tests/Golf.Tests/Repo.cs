/*
 * Finds the checkout by walking up to Golf.sln, picks the newest build of a program, and makes
 * unique temp folders. It also runs programs under Mono with the driver store and library path set
 * in their environment.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Golf.Tests
{
    /// <summary>Paths of the checkout, and the programs built in it.</summary>
    static class Repo
    {
        public static readonly string Root = FindRoot();

        static string FindRoot()
        {
            var dir = AppContext.BaseDirectory;
            // Past the file system root Path.GetDirectoryName returns null, so without Golf.sln
            // above the binaries, Path.Combine throws.
            while (!File.Exists(Path.Combine(dir, "Golf.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        /// <summary>
        /// Builds of every configuration under bin are searched; the newest write wins, and First
        /// throws if there are none.
        /// </summary>
        public static string Built(string project, string file) =>
            Directory.GetFiles(Path.Combine(Root, project, "bin"), file, SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();

        public static string TempDir()
        {
            // The "N" format is 32 hex digits with no dashes, giving each call its own folder.
            var dir = Path.Combine(Path.GetTempPath(), "golf-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static void Mono(string exe, string store, params string[] args)
        {
            // Environment can be set only when UseShellExecute is false.
            var start = new ProcessStartInfo("mono") { UseShellExecute = false };
            start.ArgumentList.Add(exe);
            foreach (var a in args) start.ArgumentList.Add(a);
            start.Environment["SETUPAPI_DRIVER_STORE"] = store;
            start.Environment["LD_LIBRARY_PATH"] = Path.Combine(Root, "stubs", "setupapi");
            using var p = Process.Start(start);
            p.WaitForExit();
            // WaitForExit has no timeout; a non-zero exit code becomes an exception naming the
            // program.
            if (p.ExitCode != 0) throw new Exception($"{exe} exited with {p.ExitCode}");
        }
    }
}
