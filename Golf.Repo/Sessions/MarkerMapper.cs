/*
 * Converts session markers to and from a BSON array of documents. Each document holds the id,
 * frame number, time, time in seconds and a nested label document, which the label mapper reads
 * and writes.
 */
using System.Collections.Generic;
using System.Linq;
using Golf.Model;
using Golf.Repo.Extensions;
using Golf.Repo.MarkerLabels;
using MongoDB.Bson;

namespace Golf.Repo.Sessions
{
    internal class MarkerMapper
    {
        private readonly MarkerLabelMapper _labelMapper;

        public MarkerMapper(MarkerLabelMapper labelMapper)
        {
            _labelMapper = labelMapper;
        }

        public IList<Marker> ToDm(BsonArray array)
        {
            return array.Select(x => toDm(x.AsBsonDocument))
                .ToList();
        }

        private Marker toDm(BsonDocument doc)
        {
            // A missing id, frame number or seconds value falls back to "0", 0 or 0.0. "Time" and
            // "Label" have no default, so GetValue throws when either is absent. The stored time
            // is converted to local time on read.
            return new Marker(doc.GetValue("id", "0").AsString)
            {
                FrameNo = doc.GetValue("FrameNo", 0).AsInt32,
                TimeInSeconds  = doc.GetValue("TimeInSeconds", 0.0).AsDouble,
                Time = doc.GetValue("Time").ToLocalTime(),
                Label = _labelMapper.ToDomainModel(doc.GetValue("Label").AsBsonDocument),
            };
        }

        public BsonArray ToPm(IEnumerable<Marker> markers)
        {
            return new BsonArray(markers.Select(toPm));
        }

        private BsonDocument toPm(Marker marker)
        {
            return new BsonDocument
            {
                {"id", marker.Id},
                {"FrameNo", marker.FrameNo},
                {"Time", marker.Time},
                {"TimeInSeconds", marker.TimeInSeconds},
                {"Label", _labelMapper.ToPm(marker.Label)}
            };
        }
    }
}
