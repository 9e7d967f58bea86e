using System;

namespace BrisaVo.App.Tools.Logs
{
    /// <summary>
    /// Represents a record to be written in the log.
    /// </summary>
    class LogRecord : ILogRecord
    {
        /// <summary>
        /// Severity of event
        /// </summary>
        public LogSeverity Severity { get; set; }

        /// <summary>
        /// Exception attached to the record.
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// String containing message of the record.
        /// </summary>
        public string Message { get; set; }
    }
}
