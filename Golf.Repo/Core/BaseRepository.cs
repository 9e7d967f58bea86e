/*
 * Treats one named array under the shared storage root as a table of documents keyed by an "id"
 * field. Each call re-reads the array through IStorage.GetRoot, and inserts and deletes change the
 * array they get back. Writing the data out is left to Save, which hands off to the storage.
 */
using Golf.Repo;
using BrisaVo.App.Tools;
using MongoDB.Bson;
using System.Linq;

namespace Golf.Repo.Core
{
    /// <summary>
    /// Primitive base json storage by one root key
    /// </summary>
    public class BaseRepository
    {
        private readonly IStorage _storage;
        private readonly string _listTag;

        public BaseRepository(IStorage storage, string listTag)
        {
            _storage = storage;
            _listTag = listTag;
        }

        public BsonArray GetList()
        {
            var doc = _storage.GetRoot();
            doc.Contains(_listTag);
            // The root must already hold an array under the tag. A missing key makes the indexer
            // throw, and a non-array value fails the AsBsonArray cast.
            return doc[_listTag].AsBsonArray;
        }

        public BsonDocument FindById(string id)
        {
            // Each element must be a document with an "id" field, or the indexer throws. If ids
            // repeat, the first match wins.
            var element = GetList().FirstOrDefault(x => x["id"] == id);
            if (element == null)
            {
                return null;
            }
            return element.AsBsonDocument;
        }
        public BsonDocument GetOrCreate(string id)
        {
            // Appends a new element only when no match exists, so repeated calls with the same id
            // reuse one document.
            return FindById(id) ?? CreateNew(id);
        }
        public BsonDocument DeleteById(string id)
        {
            var list = GetList();
            var element = list.FirstOrDefault(x => x["id"] == id);
            if (element == null)
            {
                return null;
            }
            list.Remove(element);
            return element.AsBsonDocument;
        }

        /// <summary>
        /// Returns only the generated id; callers fetch the document with FindById.
        /// </summary>
        public string InsertElement()
        {
            var id = IdGenerator.NextId();
            CreateNew(id);
            return id;
        }

        /// <summary>
        /// Appends without checking for an existing id; GetOrCreate is the route that avoids a
        /// second element with the same id.
        /// </summary>
        public BsonDocument CreateNew(string id)
        {
            var element = new BsonDocument { ["id"] = id };
            GetList().Add(element);

            return element;
        }

        public void Save()
        {
            _storage.Save();
        }
    }
}
