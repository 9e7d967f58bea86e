/*
 * Writes a session's metadata as sessionMetaData.json in the upload folder. The repo mappers map
 * the student and the session into separate BSON nodes, which are nested under "Student" and
 * "Session". BsonDocument.ToString then renders the whole document as text.
 */
using System.IO;
using Golf.Repo.Sessions;
using Golf.Repo.Students;
using MongoDB.Bson;

namespace Golf.Upload.Metadata
{
	internal class MetadataRepository
	{
		private readonly StudentMapper _studentMapper;
		private readonly SessionRecordMapper _sessionRecordMapper;

		public MetadataRepository(StudentMapper studentMapper, SessionRecordMapper sessionRecordMapper)
		{
			_studentMapper = studentMapper;
			_sessionRecordMapper = sessionRecordMapper;
		}

		public void Save(UploadSessionMetadata metadata, string folder)
		{
			var studentNode = new BsonDocument();
			_studentMapper.ToPm(metadata.Student, studentNode);

			var sessionNode = new BsonDocument();
			_sessionRecordMapper.ToPm(metadata.Session, sessionNode);

			var file = new BsonDocument
			{
				{ "Student", studentNode },
				{ "Session", sessionNode }
			};

			var text = file.ToString();

			// WriteAllText replaces any existing file of that name.
			File.WriteAllText(Path.Combine(folder, "sessionMetaData.json"), text);
		}
	}
}
