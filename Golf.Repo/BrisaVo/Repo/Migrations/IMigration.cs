/*
 * Versioned migration step that receives a stored BSON document to update.
 */
using MongoDB.Bson;

namespace BrisaVo.Repo.Migrations
{
    public interface IMigration
    {
        int Version { get; }
        void Migrate(BsonDocument doc);
    }
}
