/*
 * Implements the upload server calls over the shared IHttpTool and takes every endpoint from
 * UploadConfig. Authenticate stores the returned token on that IHttpTool, and SessionTransferer
 * calls it before any file Upload.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Golf.Server.Entities.Authentication;
using Golf.Server.Entities.UploadSession;
using Golf.Upload.Configs;
using BrisaVo.App.Logs;
using BrisaVo.App.Tools;

namespace Golf.Upload.Tools
{
	internal class UploadHttpTool : IUploadHttpTool
	{
		private readonly IHttpTool _http;
		private readonly ILogger _logger;
		private readonly UploadConfig _config;

		public UploadHttpTool(
			IHttpTool http,
			ILogger logger,
			UploadConfig config)
		{
			_http = http;
			_logger = logger;
			_config = config;
		}

		public async Task<bool> Ping()
		{
			try
			{
				// Any exception, not only a network error, counts as unreachable, and the version
				// text itself is ignored.
				await _http.Get<string>(_config.ServerVersionUrl).ConfigureAwait(false);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public async Task Upload(string sessionId, FileInfo file)
		{
			var data = new Dictionary<string, string>
			{
				{"sessionId", sessionId},
				{"fileSize", file.Length.ToString()}
			};

			var uploadResult = await _http
				.Upload<UploadFileResult>(_config.UploadSessionUrl, file.FullName, data)
				.ConfigureAwait(false);

			// Success requires the size the server reports to equal the local length. For example,
			// if 1200 bytes are sent and 1000 are reported, the method logs a warning and throws
			// AppException with UPLOAD_FILE.
			if (uploadResult.FileSize == file.Length)
				return;

			var message = $"Upload error. Server received: {uploadResult.FileSize} when expected {file.Length}.";

			_logger.Warning(message);

			throw new AppException(UploadErrorCode.UPLOAD_FILE, message);
		}

		public async Task<bool> Authenticate(string licenseId, IDictionary<string, string> machineInfo)
		{
			// Each entry becomes one "key,value" line, joined by CRLF, such as
			// "PROCESSOR_FAMILY,value" then "DRIVE1_MODEL,value".
			var machineInfText = string.Join("\r\n", machineInfo.Select(x => x.Key + "," + x.Value));

			var authenticateArgs = new AuthenticateArgs
			{
				LicenseId = licenseId,
				MachineInfo = machineInfText
			};

			var result = await _http
				.Post<AuthenticateResult>(_config.AuthenticateUrl, authenticateArgs)
				.ConfigureAwait(false);

			// The token is kept on the shared IHttpTool for later requests, and true follows
			// whenever the post completes.
			_http.SetAuthToken(result.Token);

			return true;
		}
	}
}
