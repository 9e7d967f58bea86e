/*
 * Placeholder drawing area used when there is no student or session. It ignores status, span,
 * scale and type changes, and always draws bare axes over fixed ranges: time 0 to 10 and percent 0
 * to 100. It redraws on every Draw call and whenever the canvas is resized, recomputing the layout
 * first.
 */
namespace Golf.Chart.Balance {
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using Acts;
    
    using Axes;
    
    using Bl.Sessions;
    using Bl.Tools;

    using BrisaVo.App;
    using BrisaVo.App.Models;

    using Model.Configs;
    
    public class EmptyChartArea : IChartArea, IDisposable {

        private readonly Panel _drawPanel;
        private readonly AxisDrawer _axisDrawer;
        private readonly IUiThread _uiThread;

        private ChartSizes _sizes;
        private readonly ChartSizeCalculator _sizeCalculator;

        public EmptyChartArea(Panel chartAreaControl)
        {
            _drawPanel = chartAreaControl;
            _axisDrawer = Di.Get<AxisDrawer>();
            _uiThread = Di.Get<IUiThread>();
            _sizeCalculator = new ChartSizeCalculator();
            // Before first layout the canvas has zero actual size, so these sizes may be empty
            // until a SizeChanged event recomputes them.
            _sizes = _sizeCalculator.Calc(_drawPanel);

            _axisDrawer.Setup(
                chartAreaControl,
                GolfConfig.Chart.TimeAxisDistributors,
                GolfConfig.Chart.PercentAxisDistributors,
                ChartColors.AxesLines, ChartColors.AxesText, 
                1, 1, 1);

            // Removing the handler first keeps this instance from subscribing it twice.
            _drawPanel.SizeChanged -= DrawPanelSizeChanged;
            _drawPanel.SizeChanged += DrawPanelSizeChanged;
        }
        
        private void DrawPanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            _sizes = _sizeCalculator.Calc(_drawPanel);
            DrawEmpty();
        }
        
        public void Draw(int frameNo)
        {
            DrawEmpty();
        }
        
        public void SetStatus(PlayerStatus status)
        {
        }

        public void SetVisibleDuration(double duration)
        {
        }
        
        public void ChangeScaleY(ChartChangeScaleYCommand act)
        {
        }
        
        public void ChangeTypeChart(ChartChangeTypeChartCommand act)
        {
        }

        private void DrawEmpty()
        {
            _uiThread.Execute(() =>
            {
                // Clearing removes every shape on the canvas before the axes are drawn again.
                _drawPanel.Children.Clear();

                _axisDrawer.Draw(
                    _sizes.Work, 
                    new RangeD(0, 10), 
                    new RangeD(0, 100),
                    1);
            });
        }

        /// <summary>
        /// Unhooking stops a replaced area from redrawing over its successor on resize.
        /// </summary>
        public void Dispose()
        {
            _drawPanel.SizeChanged -= DrawPanelSizeChanged;
        }
    }
}
