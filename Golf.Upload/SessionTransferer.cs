/*
 * Authenticates with the licence id and machine details, then sends each top-level file of a
 * prepared folder to the server one at a time. _isAuthenticaetd is kept per instance, so after a
 * successful login later uploads skip it, while a false result is retried on the next upload.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Golf.Model.Tools;
using Golf.Upload.Tools;

namespace Golf.Upload
{
	internal class SessionTransferer : ISessionTransferrer
	{
		private readonly IUploadHttpTool _http;
		private readonly ILicenceInfo _licence;
		private readonly IMachineInfo _machineInfo;
		private bool _isAuthenticaetd;

		public SessionTransferer(
			ILicenceInfo licence,
			IMachineInfo machineInfo,
			IUploadHttpTool http)
		{
			_http = http;
			_licence = licence;
			_machineInfo = machineInfo;
		}

		public Task Upload(string folder, string sessionId)
		{
			return UploadAsync(folder, sessionId);
		}

		private async Task UploadAsync(string folder, string sessionId)
		{
			await Authenticate().ConfigureAwait(false);

			// Subfolders are not sent, and a failing file upload stops the remaining files.
			var files = Directory.GetFiles(folder).Select(x => new FileInfo(x)).ToList();

			foreach (var file in files)
				await _http.Upload(sessionId, file).ConfigureAwait(false);
		}

		private async Task Authenticate()
		{
			if (_isAuthenticaetd)
				return;

			var isAuthSuccess = await _http.Authenticate(
				_licence.GetId(),
				_machineInfo.Get()).ConfigureAwait(false);

			_isAuthenticaetd = isAuthSuccess;
		}
	}
}
