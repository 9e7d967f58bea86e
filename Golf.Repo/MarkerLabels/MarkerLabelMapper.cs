/*
 * Converts marker labels to and from BSON documents with the fields "id", "Color", "Name" and
 * "ShortCut". Reading fills absent fields with empty text or 0, and writing stores a null color or
 * name as empty text.
 */
using Golf.Model;
using MongoDB.Bson;

namespace Golf.Repo.MarkerLabels
{
    internal class MarkerLabelMapper
    {
        public MarkerLabel ToDomainModel(BsonDocument doc)
        {
            return new MarkerLabel
            {
                Id = doc.GetValue("id", "").AsString,
                Color = doc.GetValue("Color", "").AsString,
                Name = doc.GetValue("Name", "").AsString,
                ShortCut = doc.GetValue("ShortCut", 0).AsInt32
            };
        }

        public BsonDocument ToPm(MarkerLabel label)
        {
            return new BsonDocument
            {
                {"id", label.Id},
                {"Color", label.Color??""},
                {"Name", label.Name??""},
                {"ShortCut", label.ShortCut}
            };
        }
    }
}
