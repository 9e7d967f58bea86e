/*
 * Adapter that lets SDK code log through the application's ILogger by forwarding each ISdkLogger
 * call to the wrapped logger, including the call that closes it.
 */
using System;
using BrisaVo.SDK.Tools;

namespace BrisaVo.App.Logs
{
    internal class AppSdkLogger : ISdkLogger
    {
        private readonly ILogger _logger;

        public AppSdkLogger(ILogger logger)
        {
            _logger = logger;
        }

        public void Error(Exception e, string message)
        {
            _logger.Error(e, message);
        }

        public void Warning(Exception e, string message)
        {
            _logger.Warning(e, message);
        }

        public void Close()
        {
            _logger.Close();
        }
    }
}
