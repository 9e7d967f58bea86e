/*
 * Finds the next session to upload by walking students in load order. For each student it looks
 * for the oldest session changed after that student's stored stop point and at least
 * SessionReadyTimeSec ago. MarkAsUploaded hands the uploaded record to the stop points and saves
 * them, and the next search reads those saved stop points.
 */
using System.Linq;
using Golf.Repo.UploadSession;
using Golf.Model.Configs;
using Golf.Repo.Sessions;
using Golf.Repo.Students;
using Golf.Upload.Configs;

namespace Golf.Upload
{
	public class UploadTracker : IUploadTracker
	{
		private readonly IStudentRepository _studentRepository;
		private readonly ISessionRepository _sessionRepository;
		private readonly IEnv _env;
		private readonly IUploadStopPointRepository _uploadRepository;
		private readonly UploadConfig _config;

		public UploadTracker(
			IStudentRepository studentRepository,
			ISessionRepository sessionRepository,
			IEnv env,
			IUploadStopPointRepository uploadRepository,
			UploadConfig config)
		{
			_studentRepository = studentRepository;
			_sessionRepository = sessionRepository;
			_env = env;
			_uploadRepository = uploadRepository;
			_config = config;
		}

		public string GetSessionIdForUpload()
		{
			var stopPoints = _uploadRepository.Get();
			// With the default 3600 s and a current time of 12:00, only sessions last changed
			// before 11:00 qualify, so recently edited sessions wait.
			var readyTime = _env.Time.AddSeconds(-_config.SessionReadyTimeSec);

			foreach (var student in _studentRepository.Load())
			{
				var stopTime = stopPoints.GetTime(student.Id);

				// Both bounds are strict, and the earliest match of the first student who has one
				// is returned.
				var session = _sessionRepository
					.Load(x => x.Student.Id == student.Id && x.ChangeTime < readyTime && x.ChangeTime > stopTime)
					.OrderBy(x => x.ChangeTime)
					.FirstOrDefault();

				if (session != null)
					return session.Id;
			}

			return null;
		}

		public void MarkAsUploaded(string sessionId)
		{
			var record = _sessionRepository.GetRecord(sessionId);

			var uploadStopPoints = _uploadRepository.Get();

			uploadStopPoints.Update(record);

			_uploadRepository.Save(uploadStopPoints);
		}
	}
}
