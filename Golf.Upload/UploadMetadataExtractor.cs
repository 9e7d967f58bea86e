/*
 * Loads a session record and the student it belongs to, matching the student by the record's
 * Student.Id. It returns both as UploadSessionMetadata for MetadataRepository to save.
 */
using Golf.Model.Sessions;
using Golf.Repo.Sessions;
using Golf.Repo.Students;
using Golf.Upload.Metadata;

namespace Golf.Upload
{
	internal class UploadMetadataExtractor
	{
		private readonly ISessionRepository _sessionRepository;
		private readonly IStudentRepository _studentRepository;

		public UploadMetadataExtractor(ISessionRepository sessionRepository, IStudentRepository studentRepository)
		{
			_sessionRepository = sessionRepository;
			_studentRepository = studentRepository;
		}

		public UploadSessionMetadata Extract(string sessionId)
		{
			var record = _sessionRepository.GetRecord(sessionId);

			var student = _studentRepository.Get(x => x.Id == record.Student.Id);

			return new UploadSessionMetadata
			{
				Session = record,
				Student = student
			};
		}
	}
}
