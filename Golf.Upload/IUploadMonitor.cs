/*
 * Starts and stops the background loop that uploads ready sessions.
 */
using System.Threading.Tasks;

namespace Golf.Upload
{
	public interface IUploadMonitor
	{
		Task Start();
		Task Stop();
	}
}
