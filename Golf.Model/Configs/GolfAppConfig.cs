/*
 * Holds application-wide settings with defaults, plus two values fixed at construction: the
 * process bitness, and a revision string derived from the executing assembly's file version.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace Golf.Model.Configs
{
    public class GolfAppConfig
    {
        public int MinimalTotalPsiForCalculation { get; set; } = 10;
        public string CurrentStudentId { get; set; }
        public string SelectedMarkerId { get; set; }
        public int LiveSessionLoopFrameSize { get; set; } = 24000;
        public int LiveSessionLoopSecondSize { get; set; } = 600;
        public int AutoSessionLoopSecondSize { get; set; } = 180;
        public int ManualSessionLoopSecondSize { get; set; } = 600;
        public string RevisionVersion { get; }
        /// <summary>
        /// IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, giving 32 or 64.
        /// </summary>
        public int ProcessArchitecture { get; } = IntPtr.Size * 8;
        public int TimeForCollectingActionsInMs { get; } = 100;

        public GolfAppConfig()
        {
            var build = getBuildVersion();
            RevisionVersion = getRevisionVersion(build);
        }

        private string getBuildVersion()
        {
            var assemblyLocation = Assembly.GetExecutingAssembly().Location;
            return FileVersionInfo.GetVersionInfo(assemblyLocation).FileVersion;
        }

        private string getRevisionVersion(string build)
        {
            int lastDotIndex = build.LastIndexOf('.');
            if (lastDotIndex < 0)
            {
                return build;
            }

            return build.Substring(0, lastDotIndex);
        }
    }
}
