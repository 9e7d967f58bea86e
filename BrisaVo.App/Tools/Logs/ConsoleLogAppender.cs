/*
 * Writes log records to the console, passing each record's exception through the injected
 * translator; debug records print the message and exception only, other records get a time and
 * severity prefix.
 */
using System;
using BrisaVo.App.Logs;

namespace BrisaVo.App.Tools.Logs
{
	public class ConsoleLogAppender : ILogAppender
	{
		private readonly IExceptionTranslator _translator;

		public ConsoleLogAppender(IExceptionTranslator translator)
		{
			_translator = translator;
		}

		/// <inheritdoc/>
		public void Log(ILogRecord record)
		{
			if (record.Severity == LogSeverity.Debug)
			{
				Console.WriteLine(record.Message + " " + _translator.Translate(record.Exception));
			}
			else
			{
				// A warning prints as, for example, "10:15:30 Warning. text" followed by the
				// translated exception.
				Console.WriteLine(String.Format("{0:hh:mm:ss} {1}. {2} {3}", DateTime.Now, record.Severity, record.Message, _translator.Translate(record.Exception)));
			}
		}

		/// <inheritdoc/>
		public void Close()
		{
		}
	}
}
