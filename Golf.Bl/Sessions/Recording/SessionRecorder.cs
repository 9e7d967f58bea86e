/*
 * Runs a background loop that reads frames from the shared live device and passes each non-empty
 * batch to the session store given to Start. Start sets the shared fields and launches the loop as
 * a long-running task, once the loop of an earlier Start has ended. Stop cancels the token, clears
 * the recording flag and waits for the loop to end; the loop checks both on every pass. Start and
 * Stop run one at a time. The loop catches and logs errors instead of rethrowing them; a loop that
 * Stop ended leaves its task cancelled, one that ended by itself leaves it completed.
 */
using Golf.Bl.Devices;
using Golf.Bl.Extensions;
using Golf.Model.Exceptions;
using BrisaVo.App.Logs;
using BrisaVo.App.Sessions;
using BrisaVo.SDK.Exceptions;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using BrisaVo.App.Extensions;

namespace Golf.Bl.Sessions.Recording
{
    public class SessionRecorder : ISessionRecorder, IDisposable
    {
        private readonly ILogger _logger;
        private CancellationTokenSource _cancelationSource;
        private Task _task;
        private ISessionStore _sessionStore;
        private bool _isRecording;
        private ILiveDevice _device;

        public SessionRecorder(ILogger logger)
        {
            _logger = logger;
            // Lets Stop or Dispose run before Start without a null task, while the null token
            // source is guarded by the null-conditional cancel.
            _task = Task.CompletedTask;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public Task Start(ISessionStore sessionStore)
        {
            // One loop at a time: an earlier loop ends before this one takes the shared fields.
            Stop();
            _sessionStore = sessionStore;
            _isRecording = true;
            _device = LiveDevice.Instance;
            _cancelationSource = new CancellationTokenSource();
            // LongRunning suits a loop that blocks its thread with Thread.Sleep.
            _task =
              Task.Factory.StartNew(
                Record,
                _cancelationSource.Token,
                TaskCreationOptions.LongRunning,
                TaskScheduler.Default);

            return _task;
        }

        private void Record()
        {
            try
            {
                // This early start time makes the first elapsed check exceed 10 ms, so the first
                // pass never waits.
                var startTime = new DateTime(2000, 1, 1);
                var timeBetweenFrames = new TimeSpan(0, 0, 0, 0, 10);
                // Discards frames already buffered, so only frames read after Start reach the
                // store.
                ClearDeviceBuffer();
                
                while (_isRecording && !_cancelationSource.IsCancellationRequested)
                {
                    var frames = _device.GetFrames();
                    if (frames.IsNotEmpty())
                    {
                        _sessionStore.AcceptFrames(frames);
                    }
                    else
                    {
                        Thread.Sleep(1);
                    }

                    // A pass that took, say, 3 ms since the previous one adds a 10 ms sleep,
                    // keeping reads near 100 per second.
                    if (DateTime.Now - startTime < timeBetweenFrames)
                    {
                        Thread.Sleep(10);
                    }
                    startTime = DateTime.Now;
                }
                // Runs once the loop ends, so a stored device error surfaces in the catches below.
                _device.ThrowLastError();
            }
            catch (ImproperDeviceStateException e)
            {
                _logger.Error(e);
            }
            catch (StopSessionException exception)
            {
                _logger.Error(exception, "SessionRecorder. Stop Session Inspection.");
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "SessionRecorder. Unexpected error.");
            }
            finally
            {
                // Any exit path leaves the recorder marked as not recording.
                _isRecording = false;
            }
            _cancelationSource.Token.ThrowIfCancellationRequested();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Stop()
        {
            _cancelationSource?.Cancel();
            _isRecording = false;
            _task.Kill();
        }
        #region IDisposable
        ~SessionRecorder()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Stop();
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion

        private void ClearDeviceBuffer()
        {
            _device.GetFrames();
        }
    }
}
