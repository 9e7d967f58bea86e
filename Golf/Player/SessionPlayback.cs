/*
 * Replays a session in real time, forward or backward, at a scalable speed, by stepping the
 * session's current frame number from an async loop. Start picks the direction and start frame,
 * then returns the loop task. The loop waits out the timestamp gap between frames, divided by the
 * speed, before each step, and wraps around at the ends when looping is requested. Stop,
 * ChangeSpeed and frame changes published through the app store act on the shared _isPlaying flag,
 * the current frame and the start point.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Golf.Bl.Acts;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Extensions;
using Golf.Model.Exceptions;
using Golf.Model.Sessions;
using BrisaVo.App.Acts;
using BrisaVo.App.Extensions;
using BrisaVo.App.Sessions;
using BrisaVo.App.Settings;

namespace Golf.Player
{
    /// <summary>
    /// These values are percentages for ChangeSpeed. For example, 50 becomes a factor of 0.5 and 12
    /// becomes 0.12.
    /// </summary>
    public static class PlaybackSpeed
    {
        public static readonly int FullSpeed = 100;
        public static readonly int HalfSpeed = 50;
        public static readonly int QuarterSpeed = 25;
        public static readonly int EighthSpeed = 12;
    }
    
    public class SessionPlayback
    {
        private CancellationTokenSource _cancellationSource;
        private readonly Task _task;

        private ISession _session;
        private SessionPlayerSettings _settings;
        private bool _isPlaying;

        private DateTime _startSessionTime;
        private DateTime _realStartTime;

        private double _replaySpeed=1;

        public SessionPlayback(IAppStore store)
        {
            _task = Task.CompletedTask;
            // The subscription lets a seek action move the position while playback runs.
            store.SubscribeCommand(Act.CHANGED_CURRENT_FRAME,ChangeCurrentFrame);
        }

        public Task Start(ISession session, bool forward, bool isInfinity=false)
        {
            _session = session;

            // An empty session returns a completed task without setting _isPlaying or reading the
            // settings.
            if (session.FramesCount == 0)
            {
                return Task.CompletedTask;
            }

            _isPlaying = true;
            _settings = session.Device.GetPlayerSettings();

            // The requested direction is written into the settings object returned by the device.
            // The loop and GetSessionTime read the direction from that object.
            if (_settings.ReplayForward != forward)
            {
                _settings.ReplayForward = !_settings.ReplayForward;
            }

            // Starting forward at the last frame restarts from frame 0, and starting backward at
            // frame 0 jumps to the last frame. This makes the replay run instead of ending at
            // once.
            if (_settings.ReplayForward && IsLast())
            {
                _session.CurrentFrameNo = 0;
            }
            else if (!_settings.ReplayForward && IsFirst())
            {
                _session.CurrentFrameNo = _session.FramesCount-1;
            }

            // Each Start creates a new token source, and Stop cancels only the most recent one.
            _cancellationSource = new CancellationTokenSource();
            InitStartPoint(_session.CurrentFrameNo);
            return PlayInThread(_cancellationSource.Token,isInfinity);
        }

        public void ChangeSpeed(int replaySpeed)
        {
            // The division by 100.0 avoids integer division. With 25 the factor becomes 0.25, so a
            // 40 ms frame gap becomes a 160 ms wait.
            _replaySpeed = (replaySpeed/100.0);
            // Resetting the start point while playing makes later elapsed session time count from
            // the current frame at the new speed.
            if (_isPlaying)
            {
                InitStartPoint(_session.CurrentFrameNo);
            }
        }

        private void ChangeCurrentFrame(IAct act)
        {
            if (!_isPlaying) return;
            // The cast relies on every act sent for CHANGED_CURRENT_FRAME being a
            // ChangeCurrentFrameAct.
            var frameNo = ((ChangeCurrentFrameAct) act).FrameNo;

            _session.CurrentFrameNo = frameNo;
            InitStartPoint(frameNo);
        }

        /// <summary>
        /// The wall-clock time is paired with the start frame's session timestamp.
        /// </summary>
        private void InitStartPoint(int startFrameNo)
        {
            _realStartTime = DateTime.Now;
            _startSessionTime = _session.GetFrame(startFrameNo).TimeStamp;
        }

        private bool IsLast()
        {
            return _session.CurrentFrameNo == _session.FramesCount - 1;
        }

        private bool IsFirst()
        {
            return _session.CurrentFrameNo == 0;
        }

        private async Task PlayInThread(CancellationToken cancellationToken,bool isInfinity=false)
        {
            try
            {
                var lastTimeStamp = _session.Data.GetFrameInfo(_session.CurrentFrameNo).TimeStamp;

                while (!cancellationToken.IsCancellationRequested && _isPlaying)
                {
                    // Abs keeps the gap positive when replaying backward. For example, with
                    // lastTimeStamp at 1000 ms, the current frame at 1030 ms and a factor of 0.5,
                    // the wait is 60 ms.
                    var duration =
                        Convert.ToInt32(Math.Abs((lastTimeStamp - _session.Data.GetFrameInfo(_session.CurrentFrameNo).TimeStamp).TotalMilliseconds) / _replaySpeed);

                    // Gaps of 20 ms or less step on without waiting and leave lastTimeStamp
                    // unchanged, so small gaps add up until one delay covers them. With frames 10
                    // ms apart at full speed, frames 0, 10 and 20 step on at once, and frame 30
                    // waits 30 ms.
                    if (duration > 20)
                    {
                        // Cancelling the token ends this delay with TaskCanceledException, which
                        // the handler below absorbs.
                        await Task.Delay(duration, cancellationToken).ConfigureAwait(false);
                        lastTimeStamp = _session.Data.GetFrameInfo(_session.CurrentFrameNo).TimeStamp;
                    }

                    if (_settings.ReplayForward)
                    {
                        if (IsLast())
                        {
                            // Without looping, playback ends on the last frame. With looping, it
                            // continues from frame 0.
                            if(!isInfinity) break;
                            _session.CurrentFrameNo = 0;
                            // The wait before the next step counts from the frame wrapped to.
                            lastTimeStamp = _session.Data.GetFrameInfo(_session.CurrentFrameNo).TimeStamp;
                        }
                        else
                        {
                            _session.CurrentFrameNo++;
                        }
                    }
                    else
                    {
                        if (IsFirst())
                        {
                            // The backward direction mirrors the forward one: it stops at frame 0,
                            // or wraps to the last frame when looping.
                            if(!isInfinity) break;
                            _session.CurrentFrameNo = _session.FramesCount - 1;
                            lastTimeStamp = _session.Data.GetFrameInfo(_session.CurrentFrameNo).TimeStamp;
                        }
                        else
                        {
                            _session.CurrentFrameNo--;
                        }
                    }
                }
            }
            catch (TaskCanceledException)
            {
                //nothing to do here
            }
            catch (StopSessionException)
            {
                //nothing to do here
            }
            finally
            {
                // A loop that ended by itself clears the flag, so ChangeCurrentFrame and ChangeSpeed
                // stop moving the start point afterwards. One that Stop ended leaves it to Stop and
                // to the Start that may follow at once.
                if (!cancellationToken.IsCancellationRequested) _isPlaying = false;
            }
            // A loop that Stop ended leaves its task cancelled, one that ended by itself leaves it
            // completed.
            cancellationToken.ThrowIfCancellationRequested();
        }

        public void Stop()
        {
            // Cancel interrupts a pending delay, and clearing the flag stops the loop at its next
            // check.
            _cancellationSource?.Cancel();
            _isPlaying = false;
            _task.Kill();
        }

        private int GetReplayPauseDuration(DateTime now)
        {
            var realSpent=now - _realStartTime;
            var sessionSpent=GetSessionTime();

            return Convert.ToInt32((sessionSpent.TotalMilliseconds*0.01)/_replaySpeed);
        }

        /// <summary>
        /// Returns the session time elapsed since the start point in the playback direction, which
        /// is positive whether playback runs forward or backward.
        /// </summary>
        private TimeSpan GetSessionTime()
        {
            var current = _session.Data.GetFrameInfo(_session.CurrentFrameNo).TimeStamp;
            if (_settings.ReplayForward)
            {
                return current - _startSessionTime;
            }
            
            return _startSessionTime - current;
        }

        ~SessionPlayback()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            // Playback is stopped before the finalizer is suppressed.
            Stop();
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
