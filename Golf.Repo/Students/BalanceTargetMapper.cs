/*
 * Converts balance targets between domain objects and MongoDB BSON: ToDm reads an array of
 * documents into a list, and ToPm writes a list back as an array of two-field documents.
 */
using Golf.Model;
using MongoDB.Bson;
using System.Collections.Generic;
using System.Linq;

namespace Golf.Repo.Students
{

    public class BalanceTargetMapper
    {
        /// <summary>
        /// Order of the array is kept; every element must be a document or the cast throws.
        /// </summary>
        public IList<BalanceTarget> ToDm(BsonArray array)
        {
            return array.Select(x => toDm(x.AsBsonDocument))
                .ToList();
        }

        private BalanceTarget toDm(BsonDocument doc)
        {
            // A missing id becomes "0" and a missing percent 0.0; a percent stored as an integer
            // makes AsDouble throw.
            return new BalanceTarget(doc.GetValue("id", "0").AsString)
            {
                Percent = doc.GetValue("Percent", 0.0).AsDouble,
            };
        }

        public BsonArray ToPm(IList<BalanceTarget> targets)
        {
            return new BsonArray(targets.Select(toPm));
        }

        /// <summary>
        /// Field names match those toDm reads, so a round trip keeps id and percent.
        /// </summary>
        private BsonDocument toPm(BalanceTarget target)
        {
            return new BsonDocument
            {
                {"id", target.Id},
                {"Percent", target.Percent}
                
            };
        }
    }
}
