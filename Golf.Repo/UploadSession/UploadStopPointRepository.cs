/*
 * Keeps the last upload time for each user id in a "UPLOAD_STOP_POINTS" sub-document of the
 * storage root. Get copies every entry into an UploadSessionStopPoints in local time. Save
 * overwrites the entries for the given users, keeps all other entries and saves the storage.
 */
using MongoDB.Bson;
using System;
using System.Linq;
using Golf.Model.UploadSession;

namespace Golf.Repo.UploadSession
{
    internal class UploadStopPointRepository : IUploadStopPointRepository
    {
        private const string TAG = "UPLOAD_STOP_POINTS";

        private readonly IStorage _storage;

        public UploadStopPointRepository(IStorage storage)
        {
            _storage = storage;
        }

        public UploadSessionStopPoints Get()
        {
            var points = GetRaw();
            var userIds = points.Names.ToArray();
            var result = new UploadSessionStopPoints();
            foreach (var userId in userIds)
                result.Add(userId, points[userId].ToLocalTime());

            return result;
        }

        public void Save(UploadSessionStopPoints points)
        {
            var stopPointsDoc = GetRaw();
            foreach (var point in points.UserIdToLastTime)
                stopPointsDoc[point.Key] = point.Value;

            _storage.Save();
        }

        public BsonDocument GetRaw()
        {
            var root = _storage.GetRoot();
            // The sub-document is created on first access, so Get on fresh storage returns no
            // points. This method itself does not save the new entry.
            if (!root.Contains(TAG))
                root[TAG] = new BsonDocument();

            return root[TAG].AsBsonDocument;
        }
    }
}
