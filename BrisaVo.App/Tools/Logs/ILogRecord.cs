/*
 * Declares log sinks that take records and close, record severities and contents, and translation
 * of exceptions into text.
 */
using System;

namespace BrisaVo.App.Tools.Logs
{
    public interface ILogAppender
    {
        void Log(ILogRecord record);
        void Close();
    }

    public enum LogSeverity
    {
        /// <summary>
        /// None is 0, so it is the default severity.
        /// </summary>
        None,
        Error,
        Warning,
        Debug
    }

    public interface ILogRecord
    {
        LogSeverity Severity { get; }
        Exception Exception { get; }
        string Message { get; }
    }

    public interface IExceptionTranslator
    {
        string Translate(Exception e);
    }
}
