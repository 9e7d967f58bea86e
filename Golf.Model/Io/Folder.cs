/*
 * Resolves the application's working directories and creates any that are missing. The device
 * folder comes from the DeviceFolder app setting when that setting is present and non-blank;
 * otherwise it is the program's base directory. The Data folder is built under the device folder,
 * and Sessions, Stats and Uploading sit under Data. Each path is computed on its first request,
 * and its directory is created at that point. The result is then cached in a field, so later calls
 * return the same string without checking the disk again.
 */
using System;
using System.IO;
using System.Configuration;
using System.Linq;


namespace Golf.Model.Io
{
    internal class Folder : IFolder
    {
        private string _sessions;
        private string _stats;
        private string _devices;
        private string _app;
        private string _upload;

        /// <summary>
        /// A configured folder is created at construction and fills _devices in advance, so
        /// GetDevices never falls back to the base directory in that case.
        /// </summary>
        public Folder()
        {
            var key = "DeviceFolder";
            if (ConfigurationManager.AppSettings.AllKeys.Contains(key))
            {
                var folder = ConfigurationManager.AppSettings[key];
                if (!string.IsNullOrWhiteSpace(folder))
                {
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }

                    _devices = folder;
                }
            }
        }
        public string GetSessionFolder(string studentId, string sessionId)
        {
            // Joins the parts with backslashes into Sessions\studentId\sessionId; only the
            // Sessions folder is created, not the student or session subfolders.
            return GetSessions() + "\\" + studentId + "\\" + sessionId;
        }

        public string GetFileLogPath()
        {
            // Uses the local date, so the name looks like application__yyyy_MM_dd.log; the double
            // underscore comes from the prefix plus the date's own leading underscore.
            var date = $"_{DateTime.Now:yyyy_MM_dd}";
            var name = "application_" + date + ".log";
            return Path.Combine(GetApp(), name);
        }

        private string GetSessions()
        {
            if (_sessions == null)
            {
                _sessions = Path.Combine(GetApp(), "Sessions");
                if (!Directory.Exists(_sessions))
                {
                    Directory.CreateDirectory(_sessions);
                }
            }
            return _sessions;
        }

        public string GetStats()
        {
            if (_stats == null)
            {
                _stats = Path.Combine(GetApp(), "Stats");
                if (!Directory.Exists(_stats))
                {
                    Directory.CreateDirectory(_stats);
                }
            }
            return _stats;
        }

        public string GetDevices()
        {
            if (_devices == null)
            {
                _devices = AppDomain.CurrentDomain.BaseDirectory;
                // Ensures a trailing backslash on the base directory; a folder taken from the
                // DeviceFolder setting is kept exactly as written.
                if (!_devices.EndsWith("\\"))
                {
                    _devices += "\\";
                }
            }
            return _devices;
        }

        public string GetApp()
        {
            if (_app == null)
            {
                var devicePath = GetDevices();
                // When devicePath is rooted, Path.Combine returns the second argument as it
                // stands; only a relative DeviceFolder value is combined with the base directory.
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, devicePath + "\\Data\\");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                _app = path;
            }
            return _app;
        }

        public string GetUpload()
        {
            if (_upload == null)
            {
                _upload = Path.Combine(GetApp(), "Uploading");
                if (!Directory.Exists(_upload))
                {
                    Directory.CreateDirectory(_upload);
                }
            }
            return _upload;
        }
    }
}
