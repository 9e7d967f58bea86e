/*
 * Writes log records to a file through a Serilog logger built once in the constructor, mapping
 * each record's severity to a Serilog level. Close disposes that logger, which flushes what it
 * still holds.
 */
using System;
using Serilog;
using BrisaVo.App.Logs;


namespace BrisaVo.App.Tools.Logs
{
    public class FileLogAppender : ILogAppender
    {
        private readonly Serilog.Core.Logger _log;

        public FileLogAppender(string filePath)
        {
            // The logger accepts Debug and above; the file is capped at 1024*1024*1024 bytes (1
            // GiB), opened shared so other processes can write to the same file, flushed every
            // second, with at most 31 files kept.
            _log = new LoggerConfiguration()
                            .MinimumLevel.Debug()
                            .WriteTo.File(filePath, Serilog.Events.LogEventLevel.Verbose,
                                    outputTemplate: "{Timestamp:HH:mm:ss.fff} [{Level}] {Message}{NewLine}{Exception}",
                                fileSizeLimitBytes: 1024*1024*1024,
                                shared:true,
                                flushToDiskInterval:TimeSpan.FromMilliseconds(1000),
                                retainedFileCountLimit:31)
                            .CreateLogger();
        }

        public void Log(ILogRecord record)
        {
            if (record.Severity == LogSeverity.Error)
            {
                // A null message is passed as empty text.
                _log.Error(record.Exception, record.Message ?? "");
            }
            else if (record.Severity == LogSeverity.Warning)
            {
                _log.Warning(record.Exception, record.Message ?? "");
            }
            else
            {
                // Every severity other than Error and Warning is written at Debug level.
                _log.Debug(record.Exception, record.Message ?? "");
            }
        }
        public void Close()
        {
            _log.Dispose();
        }
    }
}
