/*
 * Contract for sending a prepared folder's files to the server under a session id.
 */
using System.Threading.Tasks;

namespace Golf.Upload
{
	public interface ISessionTransferrer
	{
		Task Upload(string folder, string sessionId);
	}
}
