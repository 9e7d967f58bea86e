/*
 * Wires repository and storage services into the Di container. Register maps each repository
 * interface to its implementation type, after the model registrations. RegisterInstance first
 * registers model instances, then backs up localDb.json, then builds the Storage with a DbMigrator
 * over that file, then builds the settings store. makeBackUp resolves IFolder and ILogger from Di,
 * so both must be resolvable before it runs; CloseAppBackUp calls it on its own.
 */
using Golf.Model.Configs;
using Golf.Repo.Markers;
using Golf.Repo.MarkerLabels;
using Golf.Repo.Migrations;
using Golf.Repo.Core;
using Golf.Repo.SenselCounters;
using Golf.Repo.Sessions;
using Golf.Repo.Settings;
using Golf.Repo.Students;
using Golf.Repo.UploadSession;
using BrisaVo.App;
using System;
using System.IO;
using Golf.Model.Io;
using BrisaVo.App.Logs;

namespace Golf.Repo.Configs
{
    public class DiRepoModule
    {
        private const string LocalDb = "localDb.json";
        /// <summary>
        /// Appended by string concatenation, not Path.Combine, so the leading backslash acts as the
        /// separator; Path.Combine would treat this rooted path as absolute and drop the app
        /// folder.
        /// </summary>
        private const string BackUpFolder = @"\backup";
        public static void Register()
        {
            DiModelConfig.Register();
            Di.Set<IMarkerLabelRepository, MarkerLabelRepository>();
            Di.Set<ISessionRepository, SessionRepository>();
            Di.Set<ISenselCountRepository, SenselCountRepository>();
            Di.Set<IStudentRepository, StudentRepository>();
            Di.Set<IUploadStopPointRepository, UploadStopPointRepository>();
            Di.Set<ISessionDataRepository, SessionDataRepository>();
        }

        public static void RegisterInstance()
        {
            DiModelConfig.RegisterInstance();
            // The backup runs before the Storage instance is created, so the copy is taken before
            // Storage reads or writes the file.
            makeBackUp();
            Di.RegisterInstance<IStorage>(new Storage(new DbMigrator(), LocalDb));
            Di.RegisterInstance<ISettingsStorage>(new SettingsStorage("settings.json"));
        }
        public static void CloseAppBackUp()
        {
            makeBackUp();
        }
        private static void makeBackUp()
        {
            var workDir = Di.Get<IFolder>().GetApp();
            var backupFolder = workDir + BackUpFolder;
            if (!Directory.Exists(backupFolder))
            {
                Directory.CreateDirectory(backupFolder);
            }
            var storageFile = Path.Combine(workDir, LocalDb);
            if (File.Exists(storageFile))
            {
                // Second-resolution stamp: a second backup within the same second replaces the first.
                var name = DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + LocalDb;
                var backUp = Path.Combine(backupFolder, name);
                File.Copy(storageFile, backUp, true);
                Di.Get<ILogger>().Log("BackUp completed - " + name);
            }
            else
            {
                Di.Get<ILogger>().Log("BackUp skip: there is not " + storageFile);
            }
        }
    }
}
