/*
 * Connects a session player to a balance chart and redraws the chart on a background loop instead
 * of on every Draw call. Draw only records the newest frame number and raises a redraw flag. A
 * long-running task polls these values, skips work while the host control is hidden or the
 * performer is disabled, and draws only when something changed. Assign must run first, because it
 * binds the chart to its data and starts the loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Golf.Bl.Formula;
using Golf.Bl.Sessions;
using Golf.Chart;
using Golf.Chart.Balance;
using Golf.Core;
using BrisaVo.App;
using BrisaVo.App.Logs;
using BrisaVo.SDK.Models;

namespace Golf.Player
{
    public class ChartPlayerPerformer : IPlayerPerformer,IDisposable
    {
        private readonly IContentHolder _backgroundControl;
        private Task _drawTask;
        private int _lastDrawnFrameNo;
        private bool _askRedraw;
        private readonly CancellationTokenSource _disposeSource = new CancellationTokenSource();

        public string Name => "Chart";

        public bool IsActive => _backgroundControl.IsVisible;
        public bool IsDisabled { get; set; }

        private readonly IChart _chart;
        private int _currentFrameNo;

        private readonly ILogger _logger;

        public ChartPlayerPerformer(IContentHolder backgroundControl)
        {
            _chart = Di.Get<BalanceChart>();
            _logger = Di.Get<ILogger>();

            _chart.SetupControls(backgroundControl);
            _backgroundControl = backgroundControl;
        }

        public void Assign(ISessionPlayer player, IFormulaPack formulaPack, bool isLive)
        {
            _chart.SetupData(player,formulaPack);
            // The value -1 differs from any frame number, so the loop's next active pass always
            // draws the newly assigned data.
            _lastDrawnFrameNo = -1;
            // StartDrawTask returns early when a loop already exists, so repeated Assign calls
            // share one loop.
            StartDrawTask();
            _chart.Draw(0);
        }

        public void ChangeStatus(PlayerStatus status)
        {
            _chart.SetStatus(status);
        }

        public void Draw(int frameNumber, IDataFrame frame)
        {
            // No drawing happens here. Several Draw calls between two loop passes collapse into a
            // single redraw of the last frame number.
            _askRedraw = true;
            _currentFrameNo = frameNumber;
        }

        public void Dispose()
        {
            // The loop ends at its next pass, so it no longer draws on the disposed chart.
            _disposeSource.Cancel();
            _chart?.Dispose();
            _drawTask = null;
        }

        private void StartDrawTask()
        {
            if (_drawTask != null)
            {
                return;
            }

            // LongRunning is used because the loop is meant to run for the performer's whole
            // lifetime, until Dispose.
            _drawTask = Task.Factory.StartNew(DrawAsync,
                _disposeSource.Token, TaskCreationOptions.LongRunning,
                TaskScheduler.Default);
        }

        private async Task DrawAsync()
        {
            _lastDrawnFrameNo = -1;
            try
            {
                while (!_disposeSource.IsCancellationRequested)
                {
                    // Each pass also waits the 40 ms below. A hidden control is therefore checked
                    // about every 540 ms, a disabled one about every 140 ms, and an active one
                    // about every 40 ms, which is roughly 25 draws per second.
                    if (!IsActive)
                    {
                        await Task.Delay(500).ConfigureAwait(false);
                    }
                    else if (IsDisabled)
                    {
                        await Task.Delay(100).ConfigureAwait(false);
                    }
                    else
                    {
                        // The flag forces a redraw even when the frame number is unchanged, for
                        // example after new data arrives for the same frame.
                        if (_askRedraw || _lastDrawnFrameNo != _currentFrameNo)
                        {
                            // The flag is cleared before drawing, so a Draw call that arrives
                            // during the draw triggers another pass.
                            _askRedraw = false;
                            _lastDrawnFrameNo = _currentFrameNo;
                            _chart.Draw(_lastDrawnFrameNo);
                        }
                    }
                    await Task.Delay(40).ConfigureAwait(false); //fps=25
                }
            }
            catch (Exception e)
            {
                // Any exception ends the loop after it is logged. Clearing _drawTask afterwards
                // lets the next Assign start a fresh loop.
                _logger.Error(e, "Chart.drawInTask");
            }

            _drawTask = null;
        }
    }
}
