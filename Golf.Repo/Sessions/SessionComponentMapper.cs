/*
 * Maps session components to and from the "Markers" array of a stored document, writing into the
 * document that the caller passes in.
 */
using System.Linq;
using Golf.Model;
using Golf.Model.Sessions;
using Golf.Repo.Extensions;
using MongoDB.Bson;

namespace Golf.Repo.Sessions
{
    internal class SessionComponentMapper
    {
        private readonly MarkerMapper _markerMapper;

        public SessionComponentMapper(MarkerMapper markerMapper)
        {
            _markerMapper = markerMapper;
        }

        public SessionComponents ToDm(BsonDocument doc)
        {
            return new SessionComponents(
                _markerMapper.ToDm(doc.GetArray("Markers")));
        }

        public void ToPm(SessionComponents components, BsonDocument doc)
        {
            // Markers whose label is a crop are left out, so they are not stored and do not come
            // back on the next read.
            doc["Markers"] = _markerMapper.ToPm(
                components.Markers.Where(x=>!x.Label.IsCrop));
        }
    }
}
