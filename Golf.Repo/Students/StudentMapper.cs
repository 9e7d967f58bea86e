/*
 * Converts students to and from BSON documents, passing the balance-target array to a
 * BalanceTargetMapper. ToDm builds a new student, using defaults for absent fields. ToPm writes
 * into an existing document and leaves its "id" field untouched. Age is kept under the "Age2" key.
 */
using System.Collections.Generic;
using System.Linq;
using Golf.Model;
using Golf.Repo.Extensions;
using MongoDB.Bson;

namespace Golf.Repo.Students
{
    public class StudentMapper
    {
        private readonly BalanceTargetMapper _mapper;

        public StudentMapper(BalanceTargetMapper mapper)
        {
            _mapper = mapper;
        }

        public Student ToDm(BsonDocument doc)
        {
            var targets = _mapper.ToDm(doc.GetArray("BalanceTargets"));

            return new Student()
            {
                Id = doc.GetValue("id", "").AsString,
                FirstName = doc.GetValue("FirstName", "").AsString,
                LastName = doc.GetValue("LastName", "").AsString,
                Height = doc.GetValue("Height", 0).AsInt32,
                Weight = doc.GetValue("Weight", 0).AsInt32,
                Team = doc.GetValue("Team", "").AsString,
                Age = doc.GetValue("Age2", "").AsString,
                IsLeft = doc.GetValue("IsLeft", false).AsBoolean,
                BalanceTargets = targets.ToList()
            };

        }

        public void ToPm(Student student, BsonDocument doc)
        {
            // A null target list is replaced on the student itself, so the caller's object changes
            // as well as the document.
            if (student.BalanceTargets == null)
            {
                student.BalanceTargets = new List<BalanceTarget>();
            }

            // Null text fields are written as empty strings, which match the empty defaults that
            // ToDm reads back.
            doc["FirstName"] = student.FirstName ?? "";
            doc["LastName"] = student.LastName ?? "";
            doc["Height"] = student.Height;
            doc["Weight"] = student.Weight;
            doc["Age2"] = student.Age ?? "";
            doc["IsLeft"] = student.IsLeft;
            doc["Team"] = student.Team ?? "";
            doc["BalanceTargets"] = _mapper.ToPm(student.BalanceTargets);
        }
    }
}
