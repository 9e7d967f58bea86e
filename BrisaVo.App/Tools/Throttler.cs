/*
 * Runs an action once, a fixed delay after the first call of a burst to HandleEvent; calls made
 * while the timer is pending are ignored. The one-shot timer fires on a thread-pool thread, clears
 * itself through Stop and then invokes the action, so an event arriving during the action starts a
 * new delay. Stop cancels a pending run.
 */
using System;
using System.Threading;

namespace BrisaVo.App.Tools
{
    public class Throttler
    {
        private Timer _throttleTimer;
        private Action _action;
        private int _durationInMs;
        Throttler()
        {
        }

        public static Throttler Create(Action action, int durationInMs)
        {
            return new Throttler { _action = action, _durationInMs = durationInMs };
        }

        public void HandleEvent()
        {
            if (_throttleTimer == null)
            {
                _throttleTimer = new Timer(HandleTimer, null, _durationInMs, Timeout.Infinite);
            }
        }

        public void Stop()
        {
            _throttleTimer?.Dispose();
            _throttleTimer = null;
        }

        void HandleTimer(object obj)
        {
            Stop();
            _action.Invoke();
        }
    }
}
