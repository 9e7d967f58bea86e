/*
 * Server calls behind uploads: a reachability check, a single-file upload, and authentication with
 * a licence id and machine details.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Golf.Upload.Tools
{
	public interface IUploadHttpTool
	{
		Task<bool> Ping();
		Task Upload(string sessionId, FileInfo file);
		Task<bool> Authenticate(string licenseId, IDictionary<string, string> machineInfo);
	}
}
