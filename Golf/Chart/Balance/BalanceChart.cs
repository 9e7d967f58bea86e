/*
 * Owns the chart control and the drawing area behind it, and routes chart commands to that area.
 * SetupControls must run first, because SetupData builds the area on the control's canvas.
 * SetupData then replaces any previous area, applies the player status and sets the default
 * visible span. Zoom, Y-scale and chart-type commands from the store update the area and redraw
 * the last frame passed to Draw, and the current span is kept so zoom steps build on it.
 */
namespace Golf.Chart.Balance {

    using Acts;

    using Bl.Acts;
    using Bl.Apps.States;
    using Bl.Apps.Stores;
    using Bl.Formula;
    using Bl.Sessions;
    using Bl.Tools;
    
    using Core;

    using BrisaVo.App.Acts;
    using BrisaVo.App.Acts.Store;
    using BrisaVo.App.Extensions;
    using BrisaVo.App.Tools;
    
    using Model;
    using Model.Sessions;
    
    using Player;
    
    using System;

    internal class BalanceChart : IChart, IDisposable {

        private readonly IAppStore _store;
        private readonly IUiThread _uiThread;
        private readonly ZoomCalculator _zoomCalculator;

        private ChartControl _control;
        private IChartArea _chartArea;
        
        private double _visibleDuration;
        private int _lastFrameNo;

        public BalanceChart(IAppStore store, IUiThread uiThread, ZoomCalculator zoomCalculator)
        {
            _store = store;
            _uiThread = uiThread;
            _zoomCalculator = zoomCalculator;
            
            // The handlers use _chartArea directly, so they expect SetupData to have run before
            // these commands arrive.
            store.SubscribeCommand(Act.CHART_CHANGE_ZOOM, ChangeZoom);
            store.SubscribeCommand(Act.CHART_CHANGE_SCALE_Y, ChangeScaleY);
            store.SubscribeCommand(Act.CHART_CHANGE_TYPE_CHART, ChangeTypeChart);
        }

        public void SetupControls(IContentHolder chartHolder)
        {
            _control = new ChartControl();
            chartHolder.Hold(_control);
        }
        
        public void SetupData(ISessionPlayer player, IFormulaPack formulaPack)
        {
            // The previous area is disposed before a new one takes over the same canvas.
            _chartArea?.Dispose();

            var state = _store.GetState();
            var session = player.GetSession();
            
            if (state.Student == null || session == null)
            {
                // Without a student or a session, only empty axes are drawn.
                _chartArea = new EmptyChartArea(_control.ChartArea);
            }
            else
            {
                // Only a stored value of 1 sets the flag passed as the last argument.
                bool useCalibrationForPutter = session.UseCalibrationForPutter == 1;

                _chartArea = new ChartArea(
                    _control.ChartArea, 
                    formulaPack,                    
                    session.Markers, 
                    state.Student.BalanceTargets, 
                    session.BothMax,
                    session.LeadMax, 
                    session.PowerMax,
                    session.Device.GetDeviceInfo().ProductId, 
                    useCalibrationForPutter
                );
            }

            _chartArea.SetStatus(player.Status);

            // Without a session, the visible span and the zoom label keep their earlier values.
            if (session == null)
                return;

            var visibleDuration = _zoomCalculator.GetDefaultVisibleDuration(session);
            SetVisibleDuration(visibleDuration);            
        }

        public void Draw(int frameNo)
        {
            // Remembered so the command handlers can redraw the same frame.
            _lastFrameNo = frameNo;
            _chartArea.Draw(frameNo);
        }

        public void SetStatus(PlayerStatus status)
        {
            _chartArea?.SetStatus(status);
        }

        public void Dispose()
        {
            _chartArea?.Dispose();
        }

        private void Draw()
        {
            _chartArea.Draw(_lastFrameNo);
        }

        private void ChangeZoom(IAct act)
        {
            var visibleDuration = _zoomCalculator.CalcVisibleDuration((ChartChangeZoomCommand) act, _visibleDuration);
            SetVisibleDuration(visibleDuration);
            Draw();
        }
        
        /// <summary>
        /// The label update runs through the UI thread helper, while the area is updated on the
        /// calling thread.
        /// </summary>
        private void SetVisibleDuration(double visibleDuration)
        {
            _visibleDuration = visibleDuration;
            _chartArea.SetVisibleDuration(visibleDuration);

            _uiThread.Execute(() =>
            {
                _control.SetVisibleDuration(visibleDuration);
            });
        }

        private void ChangeScaleY(IAct act)
        {
            _chartArea.ChangeScaleY((ChartChangeScaleYCommand) act);
            Draw();
        }

        private void ChangeTypeChart(IAct act)
        {
            _chartArea.ChangeTypeChart((ChartChangeTypeChartCommand) act);
            Draw();
        }

    }
}
