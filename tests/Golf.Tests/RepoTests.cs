/*
 * Checks the repositories against a real data folder. Each test class derives DataFolderTests,
 * which points the DeviceFolder setting at a new temp folder, registers the repository module and
 * opens the database, optionally from given localDb.json text. Tests write through a repository,
 * call Restart to open the folder again, and read back to show the data outlived the reopen. The
 * "Di" collection runs these classes one at a time because the container and app settings are
 * shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrisaVo.App;
using BrisaVo.App.Configs;
using BrisaVo.App.Tools.Logs;
using Golf.Model;
using Golf.Model.Io;
using Golf.Model.UploadSession;
using Golf.Repo;
using Golf.Repo.Configs;
using Golf.Repo.Markers;
using Golf.Repo.SenselCounters;
using Golf.Repo.Sessions;
using Golf.Repo.Settings;
using Golf.Repo.Students;
using Golf.Repo.UploadSession;
using MongoDB.Bson;
using Xunit;

namespace Golf.Tests
{
    /// <summary>Tests that use the process-wide Di container and app settings run one at a time.</summary>
    [CollectionDefinition("Di", DisableParallelization = true)]
    public class DiCollection { }

    /// <summary>
    /// The repositories as the program registers them, over a fresh data folder: the DeviceFolder
    /// app setting, which Folder reads, points at a temp folder.
    /// </summary>
    [Collection("Di")]
    public abstract class DataFolderTests
    {
        /// <summary>
        /// Each instance, so each test, gets its own folder and its own database.
        /// </summary>
        protected readonly string Dir = Repo.TempDir();

        /// <summary>
        /// Order matters: the localDb.json text is written after Register makes IFolder available
        /// and before RegisterInstance opens the database, so it is read as existing data.
        /// </summary>
        protected DataFolderTests(string localDb = null)
        {
            ConfigurationManager.AppSettings["DeviceFolder"] = Dir + "/";
            DiAppConfig.RegisterLogger(new DummyLogger());
            DiRepoModule.Register();
            if (localDb != null) File.WriteAllText(Path.Combine(Get<IFolder>().GetApp(), "localDb.json"), localDb);
            DiRepoModule.RegisterInstance();
        }

        /// <summary>
        /// Resolves from the process-wide container, which each constructor registers again.
        /// </summary>
        protected static T Get<T>() => Di.Get<T>();

        /// <summary>Opens the data folder again, as the next start of the program does.</summary>
        protected static void Restart() => DiRepoModule.RegisterInstance();
    }

    [Collection("Di")]
    public class RepoTests : DataFolderTests
    {
        [Fact]
        public void StudentsAreAddedEditedListedFoundAndDeleted()
        {
            var repo = Get<IStudentRepository>();
            var ann = new Student { FirstName = "Ann", LastName = "Lee", Height = 170, Age = "30", IsLeft = true,
                BalanceTargets = new List<BalanceTarget> { new BalanceTarget("t1") { Percent = 55.5 } } };
            // Ann is saved twice; the two-name list below shows that the second save updated her
            // instead of adding a copy.
            repo.Save(ann);
            repo.Save(new Student { FirstName = "Bob" });
            ann.Weight = 60;
            ann.BalanceTargets[0].Percent = 60;
            repo.Save(ann);
            // Reading after Restart shows that the edits reached the file, not only the objects in
            // memory.
            Restart();

            repo = Get<IStudentRepository>();
            // Ann is listed before Bob, and FullName has no trailing space when the last name is
            // missing.
            Assert.Equal(new[] { "Ann Lee", "Bob" }, repo.Load().Select(s => s.FullName));
            var found = repo.Get(s => s.Id == ann.Id);
            Assert.Equal((170, 60, "30", true), (found.Height, found.Weight, found.Age, found.IsLeft));
            // The edit inside the nested BalanceTargets list was saved too.
            Assert.Equal(60.0, found.BalanceTargets.Single(t => t.Id == "t1").Percent);

            repo.Delete(found);
            Assert.Equal("Bob", repo.Load().Single().FullName);
            // Get gives null, not an exception, when no student matches.
            Assert.Null(repo.Get(s => s.Id == ann.Id));
        }

        [Fact]
        public void DefaultMarkerLabelsAreSeededAndEdited()
        {
            var repo = Get<IMarkerLabelRepository>();
            // A fresh database holds no labels; the repository does not seed them itself.
            Assert.Empty(repo.Get());
            repo.Save(MarkerLabel.GetDefaultListSensorGripGolf());

            var labels = repo.Get();
            Assert.Equal(new[] { "Impact", "Top", "Horizontal", "Click", "Other" }, labels.Select(l => l.Name));
            // Other gets shortcut 0, while the first four get 1 to 4.
            Assert.Equal(new[] { 1, 2, 3, 4, 0 }, labels.Select(l => l.ShortCut));
            Assert.Equal(5, labels.Select(l => l.Color).Distinct().Count());

            // Create reads the existing list: with five labels, the new one is named "Marker #6"
            // and gets shortcut 5.
            labels.Add(MarkerLabel.Create(labels));
            labels[0].Name = "Hit";
            repo.Save(labels);
            Restart();

            var saved = Get<IMarkerLabelRepository>().Get();
            Assert.Equal(new[] { "Hit", "Top", "Horizontal", "Click", "Other", "Marker #6" }, saved.Select(l => l.Name));
            Assert.Equal(5, saved[5].ShortCut);
            // Ids stay the same across the save and reopen, so labels are updated in place rather
            // than replaced.
            Assert.Equal(labels.Select(l => l.Id), saved.Select(l => l.Id));
        }

        [Fact]
        public void SenselCountersAreReadAndWritten()
        {
            var repo = Get<ISenselCountRepository>();
            // An unknown serial gives null.
            Assert.Null(repo.Get("77"));
            var day = new DateTime(2024, 5, 1, 10, 30, 0);
            repo.Save(new SenselCounterStats { DeviceSn = "77", Psi = new long[] { 1, 20, 300 }, NonZeroCounts = new long[] { 0, 2, 3 },
                FramesCount = 9, FrameSize = new System.Drawing.Size(3, 1), StartDate = day, LastDate = day.AddDays(2), DaysCount = 3 });

            var stats = repo.Get("77");
            Assert.Equal(new long[] { 1, 20, 300 }, stats.Psi);
            Assert.Equal(new long[] { 0, 2, 3 }, stats.NonZeroCounts);
            // FramesCount and DaysCount are long and the frame size two ints; all read back as
            // written.
            Assert.Equal((9L, 3, 1, 3L), (stats.FramesCount, stats.FrameSize.Width, stats.FrameSize.Height, stats.DaysCount));
            Assert.Equal((day, day.AddDays(2)), (stats.StartDate, stats.LastDate));
        }

        [Fact]
        public void UploadStopPointsAreKeptPerStudent()
        {
            var repo = Get<IUploadStopPointRepository>();
            var time = new DateTime(2024, 5, 1, 10, 30, 15, 250);
            var points = repo.Get();
            // Update keys the stop point by the record's student id and takes its ChangeTime.
            points.Update(new Golf.Model.Sessions.SessionRecord { Student = new StudentEm { Id = "s1" }, ChangeTime = time });
            repo.Save(points);
            Restart();

            var saved = Get<IUploadStopPointRepository>().Get();
            // The 250 ms part of the time survives the save.
            Assert.Equal(time, saved.GetTime("s1"));
            // A student with no stop point reads as DateTime.MinValue, not as null.
            Assert.Equal(DateTime.MinValue, saved.GetTime("s2"));
        }

        [Fact]
        public void SettingsAreGotAndSet()
        {
            var settings = Get<ISettingsStorage>();
            settings.Set("UPLOAD_SERVER_URL", "http://127.0.0.1:5000/");
            settings.Set("MICROPHONE_INDEX", 2);
            settings.Set("AUTO_LOOP", true);
            Restart();

            settings = Get<ISettingsStorage>();
            Assert.Equal("http://127.0.0.1:5000/", settings.Get("UPLOAD_SERVER_URL"));
            Assert.Equal(2, settings.Get("MICROPHONE_INDEX", 0));
            Assert.True(settings.Get("AUTO_LOOP", false));
            // An unset key reads as null without a default, and as the default when one is given.
            Assert.Null(settings.Get("CAMERA_NAME"));
            Assert.Equal("none", settings.Get("CAMERA_NAME", "none"));
        }

        [Fact]
        public void DatabaseIsBackedUpAtStartAndAtClose()
        {
            var backups = Get<IFolder>().GetApp() + @"\backup";
            // On a fresh data folder the backup folder exists but is empty.
            Assert.Empty(Directory.GetFiles(backups));
            Get<IStudentRepository>().Save(new Student { FirstName = "Ann" });

            // The close backup runs before Restart opens the folder again; every file name ends in
            // _localDb.json.
            DiRepoModule.CloseAppBackUp();
            Restart();

            var files = Directory.GetFiles(backups);
            Assert.NotEmpty(files);
            Assert.All(files, f => Assert.EndsWith("_localDb.json", f));
            // files.Max picks the greatest name, and that file must hold the saved student.
            Assert.Contains("Ann", File.ReadAllText(files.Max()));
        }

        [Fact]
        public void SettingsFallBackToTheDefaultOnUnreadableValues()
        {
            var settings = Get<ISettingsStorage>();
            settings.Set("MICROPHONE_INDEX", "abc");
            settings.Set("AUTO_LOOP", "yes");
            settings.Set("CAMERA_NAME", (string)null);
            // Values that don't parse as the requested type make Get return the given default.
            Assert.Equal(7, settings.Get("MICROPHONE_INDEX", 7));
            Assert.True(settings.Get("AUTO_LOOP", true));
            // A stored null reads back as an empty string, not as missing, so the default "none"
            // is not used.
            Assert.Equal("", settings.Get("CAMERA_NAME", "none"));
        }

        [Fact]
        public void StoreKeepsValueTypesAndSurvivesSavesFromSeveralThreads()
        {
            var storage = Get<IStorage>();
            storage.GetRoot()["mixed"] = new BsonDocument { { "i", 1 }, { "d", 1.0 }, { "t", new DateTime(2024, 5, 1, 0, 0, 0, DateTimeKind.Utc) } };
            // Twenty concurrent saves must still leave a file the reopen can load.
            Parallel.For(0, 20, _ => storage.Save());
            Restart();

            var mixed = Get<IStorage>().GetRoot()["mixed"].AsBsonDocument;
            // The types survive: 1 stays Int32, 1.0 stays Double rather than becoming an integer,
            // and the time stays DateTime.
            Assert.Equal((BsonType.Int32, BsonType.Double, BsonType.DateTime), (mixed["i"].BsonType, mixed["d"].BsonType, mixed["t"].BsonType));
        }

        [Fact]
        public void DeviceTypeNamesRoundTripAndAreNeverNull()
        {
            Assert.Equal("Balance Plate", DeviceMap.Parse("0").Name);
            foreach (var code in new[] { "0", "14", "18" })
                Assert.Equal(code, DeviceMap.ParseByName(DeviceMap.Parse(code).Name).Code);
            // Null and unknown names fall back to code "0", so Name and Code are never null.
            Assert.Equal("Balance Plate", DeviceMap.Parse(null).Name);
            Assert.Equal("0", DeviceMap.ParseByName("a board of another maker").Code);
        }
    }

    [Collection("Di")]
    public class EmptyDatabaseTests : DataFolderTests
    {
        [Fact]
        public void IsMigratedToTheLastVersion()
        {
            var root = Get<IStorage>().GetRoot();
            // Opening an empty database migrates it to 201804170 and creates the three lists
            // empty.
            Assert.Equal(201804170, root["dbinfo"]["version"].AsInt32);
            foreach (var list in new[] { "students", "sessionRecords", "sessionComponents" })
                Assert.Empty(root[list].AsBsonArray);
        }
    }

    [Collection("Di")]
    public class Version1DatabaseTests : DataFolderTests
    {
        /// <summary>
        /// This version 1 file is written before the database opens. Its session record has start
        /// and end times but no ChangeTime, frame count, device type or BothMax.
        /// </summary>
        public Version1DatabaseTests() : base(@"{
            ""dbinfo"": { ""version"": 1, ""update_time"": ISODate(""2018-01-01T00:00:00Z"") },
            ""students"": [ { ""id"": ""s1"", ""FirstName"": ""Ann"" } ],
            ""sessionRecords"": [ { ""id"": ""r1"", ""Name"": ""#1 - 1234"", ""student"": { ""Id"": ""s1"", ""FirstName"": ""Ann"", ""LastName"": """" },
                ""StartTimeRecording"": ISODate(""2018-01-01T10:00:00Z""), ""EndTimeRecording"": ISODate(""2018-01-01T10:00:05Z"") } ] }")
        { }

        [Fact]
        public void KeepsItsDataAndGetsTheChangeTime()
        {
            Assert.Equal("Ann", Get<IStudentRepository>().Load().Single().FirstName);
            var record = Get<ISessionRepository>().GetRecord("r1");
            // The migration fills ChangeTime from EndTimeRecording.
            Assert.Equal(record.EndTimeRecording, record.ChangeTime);
            // The ISODate is UTC, and the record returns it as local time.
            Assert.Equal(new DateTime(2018, 1, 1, 10, 0, 5, DateTimeKind.Utc).ToLocalTime(), record.ChangeTime);
            // Missing fields get these values: no frames, the Balance Plate type name and a
            // BothMax of 100000.
            Assert.Equal((0, "Balance Plate", 100000), (record.FramesCount, record.DeviceTypeName, record.BothMax));
            // The version matches that of a new database, so the migration ran to the end.
            Assert.Equal(201804170, Get<IStorage>().GetRoot()["dbinfo"]["version"].AsInt32);
        }
    }
}
