/*
 * Declares two logging contracts: one with error, warning, debug and plain messages plus closing,
 * and one writing messages at three nesting levels.
 */
using System;

namespace BrisaVo.App.Logs
{
    public interface ILogger
    {
        void Error(Exception e);
        void Error(Exception e, string message);
        void Error(string message);
        void Warning(string message);
        void Warning(Exception e, string message);
        void Debug(string message);
        void Log(string message);
        void Close();
    }

    public interface IStructuredLogger
    {
        void Log(string message);
        void SubLog(string message);
        void SubSubLog(string message);
    }
}
