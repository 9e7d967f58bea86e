/*
 * Exposes one root BSON document shared by repositories, plus Save.
 */
using MongoDB.Bson;

namespace Golf.Repo
{
    public interface IStorage
    {
        BsonDocument GetRoot();
        void Save();
    }
}
