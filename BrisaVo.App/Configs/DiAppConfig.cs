/*
 * Registers the application's service implementations in the Di container and connects the SDK's
 * logging to the application logger.
 */
using BrisaVo.App.Logs;
using BrisaVo.App.Serialization;
using BrisaVo.App.Tools;
using BrisaVo.SDK.Api;

namespace BrisaVo.App.Configs
{
    public class DiAppConfig
    {
        public static void Register()
        {
            Di.Set<IHttpTool, HttpTool>();
            Di.Set<IJsonSerializer, JsonSerializer>();
            Di.Set<ICsvParser, BrisaVo.SDK.Tools.Csv.CsvParser>();
        }

        public static void RegisterLogger(ILogger logger)
        {
            // The same logger also reaches SDK code through the AppSdkLogger adapter.
            Di.RegisterInstance(logger);

            SdkServiceLocator.SetLogger(new AppSdkLogger(logger));
        }
    }
}
