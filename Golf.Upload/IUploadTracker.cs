/*
 * Chooses the next session due for upload and records finished uploads.
 */
namespace Golf.Upload
{
	public interface IUploadTracker
	{
		string GetSessionIdForUpload();
		void MarkAsUploaded(string sessionId);
	}
}
