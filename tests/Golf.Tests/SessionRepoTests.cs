using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using BrisaVo.App.Masks;
using BrisaVo.App.Sessions;
using Golf.Model;
using Golf.Model.Analytics;
using Golf.Model.Io;
using Golf.Model.Sessions;
using Golf.Repo;
using Golf.Repo.Markers;
using Golf.Repo.SenselCounters;
using Golf.Repo.Sessions;
using Golf.Repo.Students;
using Xunit;

namespace Golf.Tests
{
    /// <summary>Sessions recorded from the stand-in board (16 x 20 cells) and kept by the repositories.</summary>
    [Collection("Di")]
    public class SessionRepoTests : DataFolderTests
    {
        /// <summary>
        /// The board is 16 columns by 20 rows; the frame lines, masks and counter arrays all use
        /// this size.
        /// </summary>
        const int W = 16, H = 20;

        /// <summary>The lines of a frames file of the board: frame k holds value(k, x, y) in cell (x, y).</summary>
        internal static IEnumerable<string> FrameLines(int frames, Func<int, int, int, int> value) =>
            Enumerable.Range(0, frames).SelectMany(k => Enumerable.Range(0, H)
                .Select(y => string.Join(" ", Enumerable.Range(0, W).Select(x => value(k, x, y)))).Append(""));

        /// <summary>Records frames from the board, fed a frames file of value(frame, x, y), into a new session the way the player does.</summary>
        internal static ISession Record(int frames, Func<int, int, int, int> value)
        {
            // Every call writes to the same frames.txt in the temp folder, so each Record replaces
            // the previous file.
            var path = Path.Combine(Repo.TempDir(), "frames.txt");
            File.WriteAllLines(path, FrameLines(frames, value));
            var device = AppSessionTests.LoadDevice();
            // The board reads its frames from the file path given as its port.
            device.Port = path;
            device.Connect();
            device.Start();
            // The session's store is created from the board and its device info.
            var session = new Session(device, Get<SessionStoreFactory>().Create(device, device.GetDeviceInfo()));
            // Reads exactly frames frames, one ReadOne per frame, and hands them to the session as
            // one list.
            session.AcceptFrames(Enumerable.Range(0, frames).Select(_ => device.ReadOne()).ToList());
            return session;
        }

        Student AddStudent()
        {
            var student = new Student { FirstName = "Ann", LastName = "Lee" };
            Get<IStudentRepository>().Save(student);
            return student;
        }

        [Fact]
        public void RecordedSessionIsSavedListedLoadedExportedAndDeleted()
        {
            var student = AddStudent();
            Get<IMarkerLabelRepository>().Save(MarkerLabel.GetDefaultListSensorGripGolf());
            // Zeroed counters, W * H cells each, for board "1"; saving the session then writes
            // senselCounters_1.csv.
            Get<ISenselCountRepository>().Save(new SenselCounterStats { DeviceSn = "1", Psi = new long[W * H], NonZeroCounts = new long[W * H] });
            // Frame k has k * 10 + x in its cells; the impact cell (4, 16) is set from frame 2 on.
            var session = Record(5, (k, x, y) => x == 4 && y == 16 ? (k >= 2 ? 5 : 0) : k * 10 + x);
            var repo = Get<ISessionRepository>();

            // The first save creates the record, the .mxs file, the counters file and one file in
            // the msx folder.
            repo.Save(session, student.Id);

            var record = repo.Load(r => r.Student.Id == student.Id).Single();
            Assert.Equal((session.Id, "#1 - 1", "1", "Balance Plate", 5), (record.Id, record.Name, record.Club, record.DeviceTypeName, record.FramesCount));
            var folder = Get<IFolder>().GetSessionFolder(student.Id, session.Id);
            Assert.True(File.Exists(Path.Combine(folder, session.Id + ".mxs")));
            Assert.True(File.Exists(Path.Combine(folder, "senselCounters_1.csv")));
            Assert.Single(Directory.GetFiles(Get<IFolder>().GetApp() + @"\msx"));
            var impact = session.Markers.Single();
            Assert.Equal(("Impact", 2), (impact.Label.Name, impact.FrameNo));

            var top = Get<IMarkerLabelRepository>().Get().Single(l => l.Name == "Top");
            session.Markers.Add(new Marker("m2") { Label = top, FrameNo = 4 });
            session.Markers.Add(new Marker("crop") { Label = new MarkerLabel { Name = MarkerLabel.StartCrop, IsCrop = true } });
            // Saved again with a Top marker at frame 4 and a start-crop marker. After reloading,
            // only Impact and Top remain.
            repo.Save(session, student.Id);
            // After Restart the repository is resolved again, so the load below reads from
            // storage.
            Restart();
            repo = Get<ISessionRepository>();

            var loaded = repo.Get(session.Id);
            Assert.Equal(5, loaded.FramesCount);
            Assert.Equal(session.DataRaw.GetFrame(3).ToArray(), loaded.GetFrame(3).ToArray());
            Assert.Equal(new[] { ("Impact", 2), ("Top", 4) }, loaded.Markers.Select(m => (m.Label.Name, m.FrameNo)));
            Assert.True(repo.CheckFileExists(session.Id));

            repo.SaveCSV(loaded);
            // A single export file is expected: a header line with the session name and student, a
            // marker line, and a "Frame = " line for each of the 5 frames.
            var csv = File.ReadAllLines(Directory.GetFiles(Get<IFolder>().GetApp() + @"\csv").Single());
            Assert.Contains("#1 - 1,1,,Ann Lee", csv[0]);
            Assert.StartsWith("Impact,2,", csv[1]);
            Assert.Equal(5, csv.Count(l => l.StartsWith("Frame = ")));
            Assert.Contains("impact, 1,", csv.Single(l => l.StartsWith("Frame = 2,")));

            repo.Delete(session.Id);
            Assert.Empty(repo.Load(r => true));
            Assert.False(File.Exists(Path.Combine(folder, session.Id + ".mxs")));
            // Delete also removes the session's entry from the storage root's sessionComponents
            // array.
            Assert.DoesNotContain(Get<IStorage>().GetRoot()["sessionComponents"].AsBsonArray, c => c["id"] == session.Id);
        }

        [Fact]
        public void SessionWithNoDeviceFileNameOrNoDeviceIsSaved()
        {
            var student = AddStudent();
            var unnamed = Record(2, (k, x, y) => x);
            unnamed.Device.FileName = null;
            // The same frames with no device attached (a session is its own store).
            var deviceless = new Session(null, (ISessionStore)Record(2, (k, x, y) => x));
            var repo = Get<ISessionRepository>();

            repo.Save(unnamed, student.Id);
            repo.Save(deviceless, student.Id);

            // Both sessions are listed with an UNKNOWN device name and an empty club. Sorting the
            // tuples makes the order fixed.
            Assert.Equal(new[] { ("#1 - UNKNOWN device", "", "Balance Plate"), ("#2 - UNKNOWN device", "", "Balance Plate") },
                repo.Load(r => true).Select(r => (r.Name, r.Club, r.DeviceTypeName)).Order());
            Assert.Equal(2, repo.Get(deviceless.Id).FramesCount);
        }

        /// <summary>A swing over 3 s at 100 frames/s: weight 10 on every cell, 5 at the backswing low (1.5 s), 20 at the hit, 5 after it (2.5 s).</summary>
        internal static ISession Swing(double hitSec, int frames = 300, double lowSec = 1.5)
        {
            // Converts seconds to frame numbers at 100 frames/s: 2.2 s gives 220, 1.5 s gives 150,
            // and frame 250 is 2.5 s.
            int Frame(double sec) => (int)Math.Round(sec * 100);
            // If two times round to the same frame, the hit value 20 wins over the low value 5.
            var session = Record(frames, (k, x, y) => k == Frame(hitSec) ? 20 : k == Frame(lowSec) || k == 250 ? 5 : 10);
            foreach (var (name, front) in new[] { ("Front", true), ("Back", false) })
            {
                var mask = new DrawnMask(new Size(W, H), Color.Red, name);
                for (var x = 0; x < W; x++)
                    for (var y = 0; y < H; y++)
                        mask.Set(x, y, x < W / 2 == front);
                session.Masks.Add(mask);
            }
            return session;
        }

        [Fact]
        public void SwingIsAnalysed()
        {
            var result = Get<ISwingAnalyzer>().Analyze(Swing(2.2));
            Assert.Equal(SwingAnalyzeStatus.Ok, result.Status);
            // The expected values follow from the frames. Hit weight is 20 / 10 = 2.0, each low is
            // 5 / 10 = 0.5, and back time is (220 - 150) frames * 10 ms = 0.7 s.
            Assert.Equal(new[] { 2.0, 50, 0.5, 0.5, 0.7, 0 }, new[] { result.HitWeightRatio, result.HitBalance, result.PreMinRatio,
                result.PostMinRatio, result.BackTime, result.FrontTime }.Select(v => Math.Round(v, 6)));
            // Only 100 frames (1 s), with the hit at 0.5 s.
            Assert.Equal(SwingAnalyzeStatus.SessionIsShort, Get<ISwingAnalyzer>().Analyze(Swing(0.5, 100)).Status);
        }

        [Fact]
        public void SwingWindowAtTheEdgesOfTheSessionGivesAStatus()
        {
            // With the hit 1.2 s or 2.8 s into the 3 s session, the status is SessionIsShort.
            Assert.Equal(SwingAnalyzeStatus.SessionIsShort, Get<ISwingAnalyzer>().Analyze(Swing(1.2)).Status);
            Assert.Equal(SwingAnalyzeStatus.SessionIsShort, Get<ISwingAnalyzer>().Analyze(Swing(2.8)).Status);
            // The backswing low on the very first frame leaves nothing before it to compare with the peak.
            Assert.Equal(SwingAnalyzeStatus.UnsteadyBalance, Get<ISwingAnalyzer>().Analyze(Swing(2.0, lowSec: 0)).Status);
        }
    }
}
