using System.IO;
using BrisaVo.App;
using Golf.Model.Io;
using Golf.Repo.Migrations;
using MongoDB.Bson;
using MongoDB.Bson.IO;

namespace Golf.Repo.Core
{
    /// <summary>
    /// One JSON file in the app folder held as a single document: loaded once, changed in place by
    /// its users and written whole on Save. A missing file is an empty document; with a migrator the
    /// document is migrated as it is opened.
    /// </summary>
    public class Storage : IStorage
    {
        private readonly object _lock = new object();
        private readonly string _path;
        private readonly BsonDocument _root;

        public Storage(DbMigrator migrator, string fileName)
        {
            _path = Path.Combine(Di.Get<IFolder>().GetApp(), fileName);
            _root = File.Exists(_path) ? BsonDocument.Parse(File.ReadAllText(_path)) : new BsonDocument();
            migrator?.Migrate(_root);
        }

        public BsonDocument GetRoot()
        {
            return _root;
        }

        /// <summary>
        /// Writes through a temporary file, so a crash never leaves half a file; one save at a time.
        /// </summary>
        public void Save()
        {
            lock (_lock)
            {
                var temp = _path + ".tmp";
                File.WriteAllText(temp, _root.ToJson(new JsonWriterSettings { Indent = true }));
                File.Move(temp, _path, true);
            }
        }
    }
}
