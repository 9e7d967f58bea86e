/*
 * Gets and saves the single stop-point object for upload sessions.
 */
using Golf.Model.UploadSession;

namespace Golf.Repo.UploadSession
{
    public interface IUploadStopPointRepository
    {
        UploadSessionStopPoints Get();
        void Save(UploadSessionStopPoints points);
    }
}
