/*
 * Keeps a version number and an update time in a sub-document under the "dbinfo" key of a BSON
 * document. Create reads that entry back, and Update writes the current values into the given
 * document, replacing any earlier entry.
 */
using MongoDB.Bson;
using System;

namespace BrisaVo.Repo.Migrations
{
    public class DbInfo
    {
        public const string TAG = "dbinfo";

        public Int32 Version { get; set; }

        public DateTime UpdateTime { get; set; }

        public DbInfo(Int32 version)
        {
            Version = version;

            UpdateTime = DateTime.Now;
        }

        public static DbInfo Create(BsonDocument doc)
        {
            if (doc.Contains(TAG))
            {
                var store = doc[TAG].AsBsonDocument;

                var version = store.GetValue("version").AsInt32;

                var time = store.GetValue("update_time").AsBsonDateTime;

                return new DbInfo(version) { UpdateTime = time.ToUniversalTime() };
            }

            // A document without a "dbinfo" entry counts as version 0, with the update time set to
            // now.
            return new DbInfo(0);
        }

        public void Update(BsonDocument doc)
        {
            var config = new BsonDocument
            {
                {"version", Version},
                {"update_time", UpdateTime}
            };

            doc[TAG] = config;
        }
    }
}
