using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using BrisaVo.App;
using Golf.Bl.Configs;
using Golf.Model;
using Golf.Model.Io;
using Golf.Model.Sessions;
using Golf.Repo.Sessions;
using Golf.Repo.Students;
using Golf.Repo.UploadSession;
using Golf.Upload;
using Golf.Upload.Configs;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace Golf.Tests
{
    /// <summary>
    /// The background upload as the program registers it, against the stand-in upload server on a free loopback port,
    /// on a two-socket machine as the stand-in WMI host tells it. A session is ready as soon as it is saved.
    /// </summary>
    [Collection("Di")]
    public class UploadTests : DataFolderTests, IDisposable
    {
        readonly string _store = Repo.TempDir();
        WebApplication _server;

        public UploadTests()
        {
            var wmi = Path.Combine(Dir, "wmi.txt");
            File.WriteAllLines(wmi, new[] { "Win32_Processor ProcessorId=P1", "Win32_Processor ProcessorId=P2", "Win32_DiskDrive Model=M;SerialNumber=S1" });
            Environment.SetEnvironmentVariable("WMI_STANDIN_FILE", wmi);
            DiBlModule.Register();
            DiBlModule.RegisterInstance();
            _server = Start(UploadServer.Program.Create(new[] { "--urls", "http://127.0.0.1:0", "--store", _store }));
            Get<UploadConfig>().SessionReadyTimeSec = 0;
        }

        /// <summary>Stops the server and deletes the store and the data folder, which may hold 150 MiB files.</summary>
        public void Dispose()
        {
            _server.DisposeAsync().AsTask().Wait();
            Directory.Delete(_store, true);
            Directory.Delete(Dir, true);
        }

        /// <summary>Starts a server and points the UPLOAD_SERVER_URL setting at it.</summary>
        static WebApplication Start(WebApplication server)
        {
            server.StartAsync().Wait();
            Get<UploadConfig>().ServerUrl = server.Urls.Single();
            return server;
        }

        /// <summary>One pass of a new monitor: Stop waits for the pass that Start began.</summary>
        static async Task Pass()
        {
            var monitor = Get<IUploadMonitor>();
            await monitor.Start();
            await monitor.Stop();
        }

        /// <summary>Saves a session of two frames of the stand-in board (16 x 20 cells) for a new student.</summary>
        SessionRecord Save()
        {
            var session = SessionRepoTests.Record(2, (k, x, y) => x);
            var student = new Student { FirstName = "Ann" };
            Get<IStudentRepository>().Save(student);
            Get<ISessionRepository>().Save(session, student.Id);
            return Get<ISessionRepository>().GetRecord(session.Id);
        }

        static byte[] Hash(string file)
        {
            using var stream = File.OpenRead(file);
            return SHA256.HashData(stream);
        }

        void AssertServerHoldsTheSessionFiles(SessionRecord record)
        {
            foreach (var file in Directory.GetFiles(Get<IFolder>().GetSessionFolder(record.Student.Id, record.Id)))
                Assert.Equal(Hash(file), Hash(Path.Combine(_store, record.Id, Path.GetFileName(file))));
        }

        [Fact]
        public async Task ReadySessionIsPreparedUploadedAndMarked()
        {
            var record = Save();

            await Pass();

            AssertServerHoldsTheSessionFiles(record);
            Assert.Equal(new[] { record.Id + ".mxs", "sessionMetaData.json" }.Order(), Directory.GetFiles(Path.Combine(_store, record.Id)).Select(Path.GetFileName).Order());
            Assert.Contains("\"FirstName\" : \"Ann\"", File.ReadAllText(Path.Combine(_store, record.Id, "sessionMetaData.json")));
            Restart();
            Assert.Equal(record.ChangeTime, Get<IUploadStopPointRepository>().Get().GetTime(record.Student.Id));
            Assert.Null(Get<IUploadTracker>().GetSessionIdForUpload());
        }

        [Fact]
        public async Task PausedMonitorAndSessionNotYetReadyUploadNothing()
        {
            var record = Save();
            var config = Get<UploadConfig>();

            config.IsPaused = true;
            await Pass();
            config.IsPaused = false;
            config.SessionReadyTimeSec = 3600;
            await Pass();

            Assert.False(Directory.Exists(Path.Combine(_store, record.Id)));
            Assert.Equal(DateTime.MinValue, Get<IUploadStopPointRepository>().Get().GetTime(record.Student.Id));
        }

        /// <summary>
        /// A server that refuses uploads with the status (401: the token), or none that answers (0): then, started again
        /// on its address and store, it takes the session on the next pass from the uploader signed in before.
        /// </summary>
        [Theory]
        [InlineData(401)]
        [InlineData(500)]
        [InlineData(0)]
        public async Task SessionIsLeftForTheNextPassWhenTheServerRefusesOrIsAway(int status)
        {
            // The program keeps one uploader, signed in once, for its whole run.
            Di.RegisterInstance(Get<ISessionTransferrer>());
            if (status == 0)
            {
                Save();
                await Pass();
            }
            var record = Save();
            using var refusing = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:0" });
            refusing.MapGet("api/version", () => "1");
            refusing.MapPost("api/Auth/Authenticate", () => new { Token = "t" });
            refusing.MapPost("api/UploadSession/Upload", () => Results.StatusCode(status));
            if (status == 0)
                await _server.StopAsync();
            else
                Start(refusing);

            await Pass();

            Assert.Equal(record.Id, Get<IUploadTracker>().GetSessionIdForUpload());
            if (status != 0)
                return;
            await _server.DisposeAsync();
            _server = Start(UploadServer.Program.Create(new[] { "--urls", Get<UploadConfig>().ServerUrl, "--store", _store }));
            await Pass();
            AssertServerHoldsTheSessionFiles(record);
        }

        /// <summary>
        /// One monitor: a connection that drops during an upload leaves it looking again a wait later, and stopped and
        /// started again it looks on.
        /// </summary>
        [Fact]
        public async Task MonitorLooksOnAfterADroppedUploadAndAfterStopAndStart()
        {
            var first = Save();
            var dropped = new TaskCompletionSource();
            using var dropping = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:0" });
            dropping.MapGet("api/version", () => "1");
            dropping.MapPost("api/Auth/Authenticate", () => new { Token = File.ReadAllText(Path.Combine(_store, "token")) });
            dropping.MapPost("api/UploadSession/Upload", (HttpContext context) => { context.Abort(); dropped.TrySetResult(); });
            var monitor = Get<IUploadMonitor>();
            Start(dropping);

            await monitor.Start();
            await dropped.Task;
            Get<UploadConfig>().ServerUrl = _server.Urls.Single();
            for (var i = 0; i < 200 && !Directory.Exists(Path.Combine(_store, first.Id)); i++)
                await Task.Delay(100);
            await monitor.Stop();
            var second = Save();
            await monitor.Start();
            await monitor.Stop();

            AssertServerHoldsTheSessionFiles(first);
            AssertServerHoldsTheSessionFiles(second);
        }

        [Fact]
        public async Task FileOverTheChunkSizeArrivesWhole()
        {
            var record = Save();
            // 150 MiB: from this size on the copier sends 100 MiB chunks.
            using (var video = File.Create(Path.Combine(Get<IFolder>().GetSessionFolder(record.Student.Id, record.Id), "camera_1.mp4")))
            {
                video.SetLength(150 << 20);
                video.Position = 100 << 20;
                video.Write(new byte[] { 1, 2, 3 });
            }

            await Pass();

            AssertServerHoldsTheSessionFiles(record);
        }
    }
}
