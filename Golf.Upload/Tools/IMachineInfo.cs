/*
 * Supplies hardware details as name and value pairs for authentication.
 */
using System.Collections.Generic;

namespace Golf.Upload.Tools
{
	public interface IMachineInfo
	{
		IDictionary<string, string> Get();
	}
}
