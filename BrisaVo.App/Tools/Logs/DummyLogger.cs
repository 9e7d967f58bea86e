using System;
using BrisaVo.App.Logs;

namespace BrisaVo.App.Tools.Logs
{
    /// <summary>
    /// Empty logger
    /// </summary>
    public class DummyLogger : ILogger
    {
        /// <inheritdoc/>
        public void Error(Exception e)
        {
        }

        /// <inheritdoc/>
        public void Error(Exception e, string message)
        {
        }

        /// <inheritdoc/>
        public void Error(string message)
        {
        }

        /// <inheritdoc/>
        public void Warning(string message)
        {
        }

        /// <inheritdoc/>
        public void Warning(Exception e, string message)
        {
        }

        /// <inheritdoc/>
        public void Debug(string message)
        {
        }

        /// <inheritdoc/>
        public void Log(string message)
        {
        }

        // Empty
        public void Close()
        {
        }
    }
}
