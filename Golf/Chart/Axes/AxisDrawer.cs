/*
 * Draws the chart's axes on its canvas: the time axis along the bottom of the work area and the
 * value axis along its left side, each split into ticks by the axis interval splitter (major ticks
 * longer and labelled, in the ledge below and the margin left of the work area). The calibrated
 * maximums are drawn as dashed lines across the work area where they fall in the value range: the
 * lead and power hands' for the two-hands chart (kind 1), both hands' for the total-force chart
 * (kind 2).
 */
namespace Golf.Chart.Axes {

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using BrisaVo.App.Models;

    using Intervals;

    using Paint;

    public class AxisDrawer {

        private const int MAJOR_TICK = 6;
        private const int MINOR_TICK = 3;
        private const int LABEL_GAP = 2;
        private const int TWO_HANDS = 1;

        private readonly IChartAxisIntervalSplitter _splitter;

        private Panel _panel;
        private double[] _timeDistributors;
        private double[] _percentDistributors;
        private Color _linesColor;
        private Brush _textBrush;
        private int _bothMax;
        private int _leadMax;
        private int _powerMax;

        public AxisDrawer(IChartAxisIntervalSplitter splitter)
        {
            _splitter = splitter;
        }

        public void Setup(Panel panel, double[] timeDistributors, double[] percentDistributors, Color linesColor, Color textColor,
            int bothMax, int leadMax, int powerMax)
        {
            _panel = panel;
            _timeDistributors = timeDistributors;
            _percentDistributors = percentDistributors;
            _linesColor = linesColor;
            _textBrush = new SolidColorBrush(textColor);
            _bothMax = bothMax;
            _leadMax = leadMax;
            _powerMax = powerMax;
        }

        public void Draw(RectArea work, RangeD time, RangeD percent, int kind)
        {
            var lines = new LineDrawer(_panel).Set(_linesColor);
            lines.DrawHorizontal(new Point(work.Left, work.Bottom), work.Right);
            lines.DrawVertical(new Point(work.Left, work.Top), work.Bottom);

            foreach (var tick in _splitter.Split(time.From, time.To, (int)work.Width, _timeDistributors))
            {
                var x = work.Left + tick.PositionInPx;
                lines.DrawVertical(new Point(x, work.Bottom), work.Bottom + (tick.IsMajor ? MAJOR_TICK : MINOR_TICK));
                if (tick.IsMajor)
                    AddLabel(tick.Label, label => new Point(x - label.Width / 2, work.Bottom + MAJOR_TICK + LABEL_GAP));
            }

            foreach (var tick in _splitter.Split(percent.From, percent.To, (int)work.Height, _percentDistributors))
            {
                var y = work.Bottom - tick.PositionInPx;
                lines.DrawHorizontal(new Point(work.Left - (tick.IsMajor ? MAJOR_TICK : MINOR_TICK), y), work.Left);
                if (tick.IsMajor)
                    AddLabel(tick.Label, label => new Point(work.Left - MAJOR_TICK - LABEL_GAP - label.Width, y - label.Height / 2));
            }

            var maximums = kind == TWO_HANDS ? new[] { _leadMax, _powerMax } : new[] { _bothMax };
            foreach (var max in maximums)
            {
                if (max < percent.From || max > percent.To)
                    continue;
                var y = work.Bottom - (max - percent.From) / (percent.To - percent.From) * work.Height;
                lines.DrawHorizontalDash(new Point(work.Left, y), work.Right);
            }
        }

        private void AddLabel(string text, System.Func<Size, Point> place)
        {
            var label = new TextBlock { Text = text, Foreground = _textBrush, FontSize = 10 };
            label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var position = place(label.DesiredSize);
            Canvas.SetLeft(label, position.X);
            Canvas.SetTop(label, position.Y);
            _panel.Children.Add(label);
        }
    }
}
