/*
 * Reads, writes and deletes the binary data file of a recorded session. The file's path combines
 * the session folder, which the folder service gives for the student and record ids, with the
 * record's file name. Data passes through the SDK's binary serializer. Every path lookup creates
 * the session folder if it is missing, so existence checks and deletes can also create
 * directories.
 */
using System.IO;
using BrisaVo.App.Sessions;
using BrisaVo.App.Tools;
using BrisaVo.SDK.Api;
using Golf.Model.Io;

namespace Golf.Repo.Sessions
{
    using Model = Golf.Model.Sessions;

    internal class SessionDataRepository : ISessionDataRepository
    {
        private readonly IBinarySerializer _serializer;

        private readonly IFolder _folder;

        public SessionDataRepository(IFolder folder)
        {
            _serializer = SdkServiceLocator.Serializer();
            _folder = folder;
        }

        public void Delete(Model.SessionRecord record)
        {
            GetSessionFileInfo(record).Delete();
        }

        public bool CheckDataFileExists(Model.SessionRecord record)
        {
            if (!File.Exists(GetSessionFileInfo(record).Path))
                return false;

            return true;
        }

        public ISessionData Get(Model.SessionRecord record)
        {
            var file = GetSessionFileInfo(record);
            return OpenSessionData(file);
        }

        /// <summary>
        /// This overload opens the given path directly, without the existence check that the
        /// record-based Get makes.
        /// </summary>
        public ISessionData Get(string path)
        {
            return OpenBinary(path);
        }

        public void Save(ISessionData data, Model.SessionRecord record)
        {
            // File.Create overwrites an existing file, so saving replaces the record's earlier
            // data.
            using (var fileStream = File.Create(GetSessionFileInfo(record).Path))
                _serializer.Serialize(fileStream, data);
        }

        private ISessionData OpenSessionData(MexFile file)
        {
            // The check is made first so that a missing file reports a session-specific
            // FileNotFoundException carrying its path.
            if (!File.Exists(file.Path))
                throw new FileNotFoundException("Session file not found", file.Path);

            return OpenBinary(file.Path);
        }

        private ISessionData OpenBinary(string filepath)
        {
            // The stream is opened read-only and disposed after reading. The deserialized object
            // must be an ISessionData, or the cast throws.
            using (Stream input = new FileStream(filepath, FileMode.Open, FileAccess.Read))
                return (ISessionData)_serializer.Deserialize(input);
        }

        private MexFile GetSessionFileInfo(Model.SessionRecord record)
        {
            var filename = record.GetFileName();
            return new MexFile { Path = Path.Combine(GetSessionFolder(record), filename) };
        }

        private string GetSessionFolder(Model.SessionRecord record)
        {
            var sessionFolder = _folder.GetSessionFolder(record.Student.Id, record.Id);
            if (!Directory.Exists(sessionFolder))
                Directory.CreateDirectory(sessionFolder);
            return sessionFolder;
        }
    }
}
