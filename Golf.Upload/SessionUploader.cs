/*
 * Uploads one session: it pings the server, rebuilds the upload folder, then transfers it. False
 * means only that the ping failed; errors from preparing or transferring propagate to the caller.
 */
using System.Threading.Tasks;
using Golf.Upload.Tools;

namespace Golf.Upload
{
	internal class SessionUploader
	{
		private readonly ISessionTransferrer _transferer;
		private readonly IUploadHttpTool _http;
		private readonly UploadFolderPreparer _uploadFolderPreparer;

		public SessionUploader(
			ISessionTransferrer transferer,
			IUploadHttpTool http,
			UploadFolderPreparer uploadFolderPreparer)
		{
			_transferer = transferer;
			_http = http;
			_uploadFolderPreparer = uploadFolderPreparer;
		}

		public async Task<bool> Upload(string sessionId)
		{
			// Checked first so the upload folder is not wiped and rebuilt while the server cannot
			// be reached.
			if (!await _http.Ping().ConfigureAwait(false))
				return false;

			var uploadFolder = _uploadFolderPreparer.Prepare(sessionId);

			await _transferer.Upload(uploadFolder, sessionId).ConfigureAwait(false);
			return true;
		}
	}
}
