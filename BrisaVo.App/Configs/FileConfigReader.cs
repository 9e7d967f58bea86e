/*
 * Reads one appSettings entry from the application config; a missing key yields null.
 */
using System.Configuration;

namespace BrisaVo.App.Configs
{
    public class FileConfigReader
    {
        public static string Get(string name)
        {
            return ConfigurationManager.AppSettings[name];
        }
    }
}
