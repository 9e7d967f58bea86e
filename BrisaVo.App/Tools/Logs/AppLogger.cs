/*
 * The application logger: each call becomes one LogRecord handed to every appender, such as a
 * FileLogAppender writing the file that IFolder.GetFileLogPath names. Log writes at Debug severity.
 */
using System;
using BrisaVo.App.Logs;

namespace BrisaVo.App.Tools.Logs
{
    public class AppLogger : ILogger
    {
        /// <summary>
        /// Holds the array exactly as it was passed in; each record goes to the appenders in array
        /// order.
        /// </summary>
        private readonly ILogAppender[] _appenders;

        /// <summary>
        /// Called with no arguments, params gives an empty array, so every log call and Close does
        /// nothing.
        /// </summary>
        public AppLogger(params ILogAppender[] appenders)
        {
            _appenders = appenders;
        }

        public void Error(Exception e) => Write(LogSeverity.Error, e, null);
        public void Error(Exception e, string message) => Write(LogSeverity.Error, e, message);
        public void Error(string message) => Write(LogSeverity.Error, null, message);
        public void Warning(string message) => Write(LogSeverity.Warning, null, message);
        public void Warning(Exception e, string message) => Write(LogSeverity.Warning, e, message);
        public void Debug(string message) => Write(LogSeverity.Debug, null, message);
        /// <summary>
        /// Log is the same as Debug, with no separate severity.
        /// </summary>
        public void Log(string message) => Write(LogSeverity.Debug, null, message);

        public void Close()
        {
            foreach (var appender in _appenders)
                appender.Close();
        }

        /// <summary>
        /// One LogRecord object is shared by all appenders. If an appender throws, the exception
        /// leaves Write, and later appenders miss that record. Error(Exception) leaves Message
        /// null.
        /// </summary>
        private void Write(LogSeverity severity, Exception e, string message)
        {
            var record = new LogRecord { Severity = severity, Exception = e, Message = message };
            foreach (var appender in _appenders)
                appender.Log(record);
        }
    }
}
