using Golf.Model;
using MongoDB.Bson;

namespace Golf.Repo.Students
{
    /*
     * In special cases dm != pm due to DM responds to text model and PM contains actual values. One can
     * edit values inside DM text file and model will be affected. Those cases values saved only in DM,
     * because PM can't be edited by hand and model will be considered validity only when saved by app.
     */
    public class StudentEmMapper
    {
        /// <summary>
        /// Writes every field, including those the reader treats as optional.
        /// </summary>
        public BsonDocument ToPm(StudentEm student)
        {
            return new BsonDocument
            {
                {"Id", student.Id},
                {"FirstName", student.FirstName},
                {"LastName", student.LastName},
                {"IsLeft", student.IsLeft},
                {"Age", student.Age},
                {"Height", student.Height},
                {"Weight", student.Weight},
                {"Team", student.Team},
            };
        }

        /// <summary>
        /// Id, FirstName and LastName are required and throw when absent; the other fields fall
        /// back to false, empty or 0.
        /// </summary>
        public StudentEm ToDm(BsonDocument doc)
        {
            return new StudentEm
            {
                Id = doc["Id"].AsString,
                FirstName = doc["FirstName"].AsString,
                LastName = doc["LastName"].AsString,
                IsLeft = doc.Contains("IsLeft")? doc["IsLeft"].AsBoolean: false,// are only in model text file
                Team = doc.Contains("Team")? doc["Team"].AsString : "",// are only in model text file
                Height = doc.Contains("Height") ? doc["Height"].AsInt32 : 0, //| are only in model text file
                Age = doc.Contains("Age") && doc["Age"].IsString ? doc["Age"].AsString : "", //| are only in model text file
                Weight = doc.Contains("Weight") ? doc["Weight"].AsInt32 : 0 //| are only in model text file
            };
        }
    }
}
