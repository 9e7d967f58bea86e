/*
 * Watches per-frame pressure values and, once they stay low long enough, dispatches acts that stop
 * the session. Assign resets the counters and stores the formula pack, and it must run before
 * Draw. Each Draw looks up the frame's formula values and passes two pressures to
 * CheckToStopSession. That method keeps two consecutive-frame counters. A long run of low auto
 * pressure stops the session and then dispatches mode-change and replay acts. A longer run of low
 * total pressure only dispatches the stop.
 */
using Golf.Acts;
using Golf.Apps;
using Golf.Bl;
using Golf.Bl.Acts;
using Golf.Bl.Formula;
using Golf.Bl.Player;
using Golf.Bl.Sessions;
using BrisaVo.App;
using BrisaVo.App.Acts;
using BrisaVo.App.Acts.Store;
using BrisaVo.App.Logs;
using BrisaVo.SDK.Models;
using System;
using System.Configuration;
using System.Windows;

namespace Golf.Player.AutoStart
{
    internal class AutoStopPlayerPerformer : IPlayerPerformer, IDisposable
    {
        private readonly IDispatcher _dispatcher;

        /// <summary>
        /// Consecutive frames whose auto pressure is below STOP_PRESSURE; any frame that is not low
        /// there resets it.
        /// </summary>
        private int _lowPressureCounter;

        /// <summary>
        /// Consecutive frames whose total pressure is low while auto pressure is not.
        /// </summary>
        private int _lowTotalPressureCounter;
        private IFormulaPack _pack;


        const double PSI_TO_POUND_FACTOR = 0.36 ;
        const double STOP_PRESSURE = 13.88888888888889;
        const int MAX_LOW_PRESSURE_CHECKS = 5;
        const int MAX_LOW_PRESSURE_TOTAL_CHECKS = 60;
        const double START_SESSION_PRESSURE = 55.55555555555556;

        private ILogger _logger;

        public string Name => Painter.AUTO_STOP;
        public bool IsDisabled { get; set; }
        public bool IsActive { get; set; }
        public AutoStopPlayerPerformer(IDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            IsActive = true;
            _logger = Di.Get<ILogger>();
        }

        public void Dispose()
        {
        }
        /// <summary>
        /// Zeroes both counters so each assignment counts from scratch; Draw dereferences _pack, so
        /// this must come first.
        /// </summary>
        public void Assign(ISessionPlayer player, IFormulaPack formulaPack, bool isLive)
        {
            _lowPressureCounter = 0;
            _lowTotalPressureCounter = 0;
            _pack = formulaPack;
        }

        public void ChangeStatus(PlayerStatus status)
        {
        }

        public void Draw(int frameNumber, IDataFrame frame)
        {
            // A disabled performer leaves both counters untouched, so counting resumes from the
            // same values when re-enabled.
            if (IsDisabled)
                return;

            var formulaFrame = _pack.Get(frameNumber);

            var pressure = formulaFrame.AutoPressureTotal;
            var totalPressure = formulaFrame.PressureTotal;

            CheckToStopSession(pressure, totalPressure, frame);
        }

        private void CheckToStopSession(double pressure, double totalPressure, IDataFrame frame)
        {
            // A missing or unparsable setting leaves logging off.
            if (bool.TryParse(ConfigurationManager.AppSettings["enableLogForAutoStop"], out var value) && value)
            {
                _logger?.Debug(string.Format("lowPressureCounter: {0}, lowTotalPressureCounter: {1}, TimeStamp: {2}, TimeStampInMs: {3}," +
                                    " Pressure: {4}, TotalPressure: {5}", _lowPressureCounter, _lowTotalPressureCounter, frame.TimeStamp,
                                    (frame.TimeStamp - DateTime.MinValue).TotalMilliseconds, pressure, totalPressure));
            }

            // Auto pressure is tested first, so a frame low in both counts only toward the auto
            // counter and resets the total counter.
            if (pressure < STOP_PRESSURE)
            {
                _lowPressureCounter++;
                _lowTotalPressureCounter = 0;
                // The test is strictly greater, so the sixth consecutive low frame triggers (6 >
                // 5).
                if (_lowPressureCounter > MAX_LOW_PRESSURE_CHECKS)
                {
                    IsActive = false;
                    _dispatcher.Dispatch(new AutoStopAct(-1, true));
                    // These sleeps block the thread calling Draw for about four seconds between
                    // the three dispatches.
                    System.Threading.Thread.Sleep(1000);
                    _dispatcher.Dispatch(new ChangeModeAct(AppMode.OPEN_SESSION));
                    System.Threading.Thread.Sleep(3000);
                    _dispatcher.Dispatch(new StartReplayAct(true, true));
                    return;
                }
            }
            else if (totalPressure < STOP_PRESSURE)
            {
                _lowTotalPressureCounter++;
                _lowPressureCounter = 0;
                // Triggers on the 61st consecutive frame of low total pressure.
                if (_lowTotalPressureCounter > MAX_LOW_PRESSURE_TOTAL_CHECKS)
                {
                    IsActive = false;
                    _dispatcher.Dispatch(new AutoStopAct(-1, false));
                    return;
                }
            }
            else
            {
                // One normal frame breaks both runs.
                _lowPressureCounter = 0;
                _lowTotalPressureCounter = 0;
            }
        }

        public void Show()
        {
        }

        public void Hide()
        {
        }
    }
}
