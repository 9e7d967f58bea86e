/*
 * Polls in the background: each unpaused cycle asks the tracker for a session, uploads it through
 * SessionUploader and marks it uploaded on success. It then waits WaitTimeBetweenChecksSec
 * seconds. Stop cancels the token source and awaits the task that Start creates, so it follows
 * Start.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Golf.Upload.Configs;
using BrisaVo.App.Logs;
using BrisaVo.App.Tools;

namespace Golf.Upload
{
	internal class UploadMonitor : IUploadMonitor
	{
		private readonly IUploadTracker _tracker;
		private readonly SessionUploader _sessionUploader;
		private readonly UploadConfig _config;
		private readonly ILogger _logger;

		private bool _isRunning;
		private Task _monitorTask;
		private CancellationTokenSource _cancellationSource;
		private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

		public UploadMonitor(
			IUploadTracker tracker,
			SessionUploader sessionUploader,
			UploadConfig config,
			ILogger logger)
		{
			_tracker = tracker;
			_sessionUploader = sessionUploader;
			_config = config;
			_logger = logger;
		}

		public async Task Start()
		{
			try
			{
				// Holding the semaphore while checking and setting _isRunning keeps concurrent
				// Start calls from launching two loops.
				await _semaphore.WaitAsync().ConfigureAwait(false);

				if (_isRunning)
					return;

				_isRunning = true;
			}
			finally
			{
				_semaphore.Release();
			}

			_cancellationSource = new CancellationTokenSource();
			// The continuation logs only a faulted loop. When the loop ends by cancellation or
			// normally, the continuation is itself cancelled, which is why Stop catches
			// TaskCanceledException.
			_monitorTask = Monitor(_cancellationSource.Token).ContinueWith(t => _logger.Error(t.Exception, "UploadMonitor"), TaskContinuationOptions.OnlyOnFaulted);
		}

		public async Task Stop()
		{
			_cancellationSource.Cancel();

			try
			{
				await _monitorTask.ConfigureAwait(false);
			}
			catch (TaskCanceledException)
			{
			}

			_isRunning = false;
		}

		private async Task Monitor(CancellationToken cancellationToken)
		{
			while (!cancellationToken.IsCancellationRequested)
			{
				if (!_config.IsPaused)
				{
					var sessionId = _tracker.GetSessionIdForUpload();

					if (sessionId != null)
					{
						try
						{
							_logger.Debug("Start Uploading sessionId=" + sessionId);
							// A false result (ping failed) or an exception leaves the session
							// unmarked, so a later cycle picks it again. Exceptions are logged and
							// the loop continues.
							if (await _sessionUploader.Upload(sessionId).ConfigureAwait(false))
								_tracker.MarkAsUploaded(sessionId);
						}
						catch (Exception e)
						{
							_logger.Error(e, "Uploading sessionId=" + sessionId);
						}
					}
				}

				// Cancellation ends this wait by throwing out of Monitor.
				await Task.Delay(_config.WaitTimeBetweenChecksSec * 1000, cancellationToken).ConfigureAwait(false);
			}
		}
	}
}
