/*
 * Draws a force/balance chart onto a WPF panel and lets the user scrub it with the mouse. Frame
 * updates arrive through Draw(int), which asks ChartRangeCalculator for a new ChartRange, stores
 * it, hands it to the marker drawer and redraws. MeasureChartDataCalculator turns that range into
 * screen points. Rendering always runs through the UI thread and rebuilds the panel's children
 * from scratch, either as a calibration picture or as axes, curves, targets and markers, depending
 * on the app mode. Mouse drags shift the range, and a throttled callback dispatches the visible
 * frame range to the store only when it has changed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Golf.Acts;
using Golf.Apps;
using Golf.Bl.Acts;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Formula;
using Golf.Bl.Sessions;
using Golf.Bl.Tools;
using Golf.Model;
using Golf.Model.Configs;
using Golf.Repo.Students;
using BrisaVo.App;
using BrisaVo.App.Acts.Store;
using BrisaVo.App.Tools;
using System.Windows.Shapes;
using Golf.Chart.Axes;
using Golf.Chart.Balance.Markers;
using Golf.Controls;

namespace Golf.Chart.Balance
{
    /// <summary>
    /// Owns the event subscriptions on the chart panel and its parent; Dispose must be called to
    /// detach them.
    /// </summary>
    public class ChartArea : IChartArea, IDisposable
    {
        /// <summary>
        /// Set while a drag shift is being computed so that a MouseMove arriving meanwhile is
        /// dropped rather than queued; guarded by _shiftLock.
        /// </summary>
        private bool _isShifting;
        private readonly Panel _chartAreaControl;
        private PlayerStatus _playerStatus;
        private readonly BalanceChartDataCalculator _dataCalculator;
        private readonly AxisDrawer _axisDrawer;
        private readonly object _shiftLock = new object();
        private readonly IDispatcher _dispatcher;
        /// <summary>
        /// Work-area geometry from ChartSizeCalculator, refreshed by ReCalcSize whenever the panel
        /// resizes.
        /// </summary>
        private ChartSizes _sizes;
        /// <summary>
        /// Last range computed; CurrentFrameNo starts at -1 so Draw(ChartRange) renders nothing
        /// until a real frame arrives.
        /// </summary>
        private ChartRange _chartRange;
        /// <summary>
        /// Frame and point of the last mouse down, advanced after each drag step so the next shift
        /// is measured from the previous position rather than from the original press.
        /// </summary>
        private int _downFrameNo;
        private readonly ChartRangeCalculator _rangeCalculator;
        private Point _downCoord;
        private readonly IUiThread _uiThread;
        private readonly Throttler _changeRangeThrottler;
        /// <summary>
        /// Last frame range dispatched by SendChartRange, used to suppress repeats of an unchanged
        /// range.
        /// </summary>
        private BrisaVo.App.Models.Range _sentChartRange;
        private double _visibleDuration;
        private readonly ChartSizeCalculator _sizeCalculator;
        private readonly PositionCalculator _positionCalculator;
        private readonly MarkerDrawer _markerDrawer;
        private IStudentRepository _studentRepository;
        private IFormulaPack _formulaPack;
        /// <summary>
        /// These three maxima are only forwarded to AxisDrawer.Setup.
        /// </summary>
        private int _both_max;
        private int _lead_max;
        private int _power_max;
        /// <summary>
        /// False means two separate curves (Left and Right); true means a single curve from Left
        /// and a different value passed to the axis drawer.
        /// </summary>
        private bool _useTotalForce;
        private readonly List<BalanceTarget> _balanceTargets;

        /// <summary>
        /// The chart panel must already have a FrameworkElement parent: its mouse events are hooked
        /// on the parent, and a null or non-FrameworkElement parent makes the cast or the
        /// subscription throw.
        /// </summary>
        public ChartArea(Panel chartAreaControl, IFormulaPack formulaPack, IList<Marker> markers, List<BalanceTarget> balanceTargets, int both_max, int lead_max, int power_max, int productId, bool useCalibrationSession)
        {
            _dispatcher = Di.Get<IDispatcher>();

            _positionCalculator = new PositionCalculator(formulaPack);
            _markerDrawer = new MarkerDrawer(chartAreaControl, markers, _positionCalculator);

            _chartAreaControl = chartAreaControl;
            _dataCalculator = new MeasureChartDataCalculator(formulaPack, productId, useCalibrationSession);
            _rangeCalculator = new ChartRangeCalculator(formulaPack);
            _chartRange = new ChartRange { CurrentFrameNo = -1 };

            _axisDrawer = Di.Get<AxisDrawer>();
            _uiThread = Di.Get<IUiThread>();

            _sizeCalculator = new ChartSizeCalculator();

            _studentRepository = Di.Get<IStudentRepository>();

            _formulaPack = formulaPack;
            _both_max = both_max;
            _lead_max = lead_max;
            _power_max = power_max;
            _useTotalForce = false;
            _balanceTargets = balanceTargets;
            // Sizes are computed before any handler is attached, so a SizeChanged or redraw never
            // runs with _sizes unset.
            ReCalcSize();
            _axisDrawer.Setup(chartAreaControl, GolfConfig.Chart.TimeAxisDistributors,
                GolfConfig.Chart.PercentAxisDistributors, ChartColors.AxesLines, ChartColors.AxesText, _both_max, _lead_max, _power_max);
            var parent = (FrameworkElement)_chartAreaControl.Parent;
            // Each handler is removed before it is added, so it is attached exactly once; Dispose
            // removes the same three.
            parent.MouseDown -= MouseDown;
            parent.MouseDown += MouseDown;
            parent.MouseMove -= MouseMove;
            parent.MouseMove += MouseMove;
            _chartAreaControl.SizeChanged -= ChartAreaSizeChanged;
            _chartAreaControl.SizeChanged += ChartAreaSizeChanged;

            // UpdateChartPosition signals this throttler on every range change, and SendChartRange
            // runs through it instead of once per frame.
            _changeRangeThrottler = Throttler.Create(SendChartRange, 200);
        }

        private ChartRange GetChartPosition()
        {
            return _chartRange;
        }

        /// <summary>
        /// The marker drawer keeps its own copy of the sizes, so both must be refreshed together or
        /// markers drift from the curves.
        /// </summary>
        private void ReCalcSize()
        {
            _sizes = _sizeCalculator.Calc(_chartAreaControl);
            _markerDrawer.SetSize(_sizes);
        }

        private void ChartAreaSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ReCalcSize();
            Draw();
        }

        /// <summary>
        /// Recomputes the range from the stored one plus the current player status and visible
        /// duration, then draws it. Dragging uses a different path with an explicit Shift; this one
        /// only follows the playing frame.
        /// </summary>
        public void Draw(int frameNo)
        {
            var rangeData = GetChartPosition();
            var posArgs = new CalcChartPositionArgs { Sizes = _sizes, PlayerStatus = _playerStatus, VisibleDurationSec = _visibleDuration, CurrentFrameNo = frameNo };
            rangeData = _rangeCalculator.Calc(posArgs, rangeData);

            UpdateChartPosition(rangeData);
        }

        /// <summary>
        /// The status gates several behaviours: the frame line is drawn only when not playing,
        /// dragging only when stopped, and range dispatch is skipped while playing.
        /// </summary>
        public void SetStatus(PlayerStatus status)
        {
            _playerStatus = status;
            _markerDrawer.SetStatus(status);
        }

        /// <summary>
        /// Only stored; it takes effect on the next Draw(int).
        /// </summary>
        public void SetVisibleDuration(double duration)
        {
            _visibleDuration = duration;
        }

        public void ChangeScaleY(ChartChangeScaleYCommand act)
        {
            _dataCalculator.ChangeScaleY(act);
        }

        /// <summary>
        /// Anything other than UseTwoHands == true switches to the single total-force curve.
        /// </summary>
        public void ChangeTypeChart(ChartChangeTypeChartCommand act)
        {
            if (act.UseTwoHands == true)
            {
                _useTotalForce = false;
            }
            else
            {
                _useTotalForce = true;
            }
            _dataCalculator.ChangeTypeChart(act);
        }
        /// <summary>
        /// Stores the range before drawing so GetChartPosition, MouseDown and SendChartRange all
        /// see the new one.
        /// </summary>
        private void UpdateChartPosition(ChartRange range)
        {
            _chartRange = range;
            _markerDrawer.SetChartPosition(range);
            Draw(range);
            _changeRangeThrottler.HandleEvent();
        }

        private void Draw()
        {
            Draw(_chartRange);
        }

        /// <summary>
        /// Nothing is drawn before the first frame (CurrentFrameNo -1) or when the theoretical
        /// range is empty, and nothing when the data calculator returns null.
        /// </summary>
        private void Draw(ChartRange range)
        {
            if (range.CurrentFrameNo < 0 || range.TheoreticalRange.IsEmpty) return;

            // The current student is looked up again on every draw, so a change of
            // CurrentStudentId takes effect at the next redraw.
            var currentStudent = _studentRepository.Get(s => s.Id == GolfConfig.App.CurrentStudentId);
            var displayData = _dataCalculator.Calc(_sizes, range, currentStudent);
            if (displayData == null) return;

            // All panel changes happen on the UI thread, because Draw can be reached from non-UI
            // callers.
            _uiThread.Execute(() =>
            {
                var mode = Di.Get<IAppStore>().GetState().Mode;
                if (mode == AppMode.Calibration)
                {
                    // Calibration mode replaces all chart content with a background picture chosen
                    // from the current frame's session time.
                    _chartAreaControl.Children.Clear();

                    Uri uri;
                    var formulaFrame = this._formulaPack.Get(range.CurrentFrameNo);
                    var timeStamp = formulaFrame.SessionTime;
                    // Up to a session time of 22 the calibration state is ignored and 0 is passed.
                    // At a time of 20, for example, the 18-and-above branch therefore shows the
                    // state-0 image even if the frame already holds a pass or fail state.
                    if (timeStamp > 22)
                    {
                        int state = formulaFrame.CalibrationState;
                        uri = this.CalcCalibrationImageUri(timeStamp, state);
                    }
                    else
                    {
                        uri = this.CalcCalibrationImageUri(timeStamp, 0);
                    }

                    var background = new ImageBrush();
                    background.ImageSource = new BitmapImage(uri);
                    _chartAreaControl.Background = background;

                    // Walks five parents up from the panel and casts to ChildView. With a
                    // different visual tree the cast yields null and the next line throws.
                    var childView = (((FrameworkElement)((FrameworkElement)((FrameworkElement)((FrameworkElement)_chartAreaControl.Parent).Parent).Parent).Parent).Parent as Golf.ChildViews.ChildView);
                    childView.TitleControl.Content = "CALIBRATION";

                    // ChartPanel is looked up by name in the parent's name scope; a missing
                    // element is simply skipped.
                    var chartPanel = ((FrameworkElement)_chartAreaControl.Parent).FindName("ChartPanel") as StackPanel;
                    if (chartPanel != null)
                    {
                        chartPanel.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    _chartAreaControl.Background = Application.Current.Resources["Brush_Background_Secondary"] as SolidColorBrush;
                    // Children are rebuilt in a fixed order, so later items are painted over
                    // earlier ones: axes, then frame line, curves, targets and finally markers on
                    // top.
                    _chartAreaControl.Children.Clear();

                    if (_useTotalForce)
                    {
                        // The last argument is 2 for the total-force chart and 1 for the two-curve
                        // chart.
                        this._axisDrawer.Draw(this._sizes.Work, displayData.TimeRange, displayData.PercentRange, 2);
                    }
                    else
                    {
                        this._axisDrawer.Draw(this._sizes.Work, displayData.TimeRange, displayData.PercentRange, 1);
                    }

                    // The current frame line is left out during playback.
                    if (_playerStatus != PlayerStatus.Play)
                        this.DrawCurrentFrameLine(this._chartAreaControl, displayData);
                    this.DrawLines(this._chartAreaControl, displayData);
                    this.DrawBalanceTargets();
                    this._markerDrawer.Draw(displayData);

                    var childView = (((FrameworkElement)((FrameworkElement)((FrameworkElement)((FrameworkElement)_chartAreaControl.Parent).Parent).Parent).Parent).Parent as Golf.ChildViews.ChildView);
                    childView.TitleControl.Content = "CHART (N)";

                    var chartPanel = ((FrameworkElement)_chartAreaControl.Parent).FindName("ChartPanel") as StackPanel;
                    if (chartPanel != null)
                    {
                        chartPanel.Visibility = Visibility.Visible;
                    }
                }
            });
        }

        /// <summary>
        /// Golf and Baseball get their own image tables; any other app type falls back to the first
        /// baseball image.
        /// </summary>
        private Uri CalcCalibrationImageUri(double ts, int state)
        {
            var src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/baseball both hands 0.png", UriKind.RelativeOrAbsolute);
            var appCurrentType = Di.Get<IAppCurrent>().Type;
            switch (appCurrentType)
            {
                case AppCurrentType.Golf:
                    src = this.CalcCalibrationImageUriGolf(ts, state);
                    break;
                case AppCurrentType.Baseball:
                    src = this.CalcCalibrationImageUriBaseball(ts, state);
                    break;
                default:
                    break;
            }

            return src;
        }

        /// <summary>
        /// Session time is split into 1.5-wide slots: twelve slots from 0 to 18 cycle through both
        /// hands, bottom hand and top hand images 0 to 3. For example, 7.8 falls in 7.5 to 9.0 and
        /// gives bottom hand 1, and any time below 1.5, including negatives, gives both hands 0.
        /// </summary>
        private Uri CalcCalibrationImageUriBaseball(double ts, int state)
        {
            var src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/baseball both hands 0.png", UriKind.RelativeOrAbsolute);
            if (ts < 1.5)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/baseball both hands 0.png", UriKind.RelativeOrAbsolute);
            if (ts >= 1.5 && ts < 3.0)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/baseball both hands 1.png", UriKind.RelativeOrAbsolute);
            if (ts >= 3.0 && ts < 4.5)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/baseball both hands 2.png", UriKind.RelativeOrAbsolute);
            if (ts >= 4.5 && ts < 6.0)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/baseball both hands 3.png", UriKind.RelativeOrAbsolute);
            
            if (ts >= 6.0 && ts < 7.5)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/baseball bottom hand 0.png", UriKind.RelativeOrAbsolute);
            if (ts >= 7.5 && ts < 9.0)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/baseball bottom hand 1.png", UriKind.RelativeOrAbsolute);
            if (ts >= 9.0 && ts < 10.5)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/baseball bottom hand 2.png", UriKind.RelativeOrAbsolute);
            if (ts >= 10.5 && ts < 12.0)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/baseball bottom hand 3.png", UriKind.RelativeOrAbsolute);
            
            if (ts >= 12 && ts < 13.5)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/baseball top hand 0.png", UriKind.RelativeOrAbsolute);
            if (ts >= 13.5 && ts < 15)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/baseball top hand 1.png", UriKind.RelativeOrAbsolute);
            if (ts >= 15 && ts < 16.5)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/baseball top hand 2.png", UriKind.RelativeOrAbsolute);
            if (ts >= 16.5 && ts < 18.0)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/baseball top hand 3.png", UriKind.RelativeOrAbsolute);

            // From 18 on the calibration state decides the image: 1 shows the passed picture, -1
            // the failed one, and any other value keeps the last top-hand image.
            if (ts >= 18.0)
            {
                switch (state)
                {
                    case 0:
                        src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/baseball top hand 3.png", UriKind.RelativeOrAbsolute); break;
                    case 1:
                        src = new Uri("pack://application:,,,/Core;component/Images/Calibration/Calibration Passed.png", UriKind.RelativeOrAbsolute); break;
                    case -1:
                        src = new Uri("pack://application:,,,/Core;component/Images/Calibration/Calibration Failed.png", UriKind.RelativeOrAbsolute); break;
                    default:
                        src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/baseball top hand 3.png", UriKind.RelativeOrAbsolute); break;
                }
            }
            return src;
        }

        /// <summary>
        /// Same slot layout as the baseball table, with lead and trail hand images in place of
        /// bottom and top hand.
        /// </summary>
        private Uri CalcCalibrationImageUriGolf(double ts, int state)
        {
            var src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/golf both hands 0.png", UriKind.RelativeOrAbsolute);
            if (ts < 1.5)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/golf both hands 0.png", UriKind.RelativeOrAbsolute);
            if (ts >= 1.5 && ts < 3.0)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/golf both hands 1.png", UriKind.RelativeOrAbsolute);
            if (ts >= 3.0 && ts < 4.5)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/golf both hands 2.png", UriKind.RelativeOrAbsolute);
            if (ts >= 4.5 && ts < 6.0)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/golf both hands 3.png", UriKind.RelativeOrAbsolute);
            if (ts >= 6.0 && ts < 7.5)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/golf lead hand 0.png", UriKind.RelativeOrAbsolute);
            if (ts >= 7.5 && ts < 9.0)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/golf lead hand 1.png", UriKind.RelativeOrAbsolute);
            if (ts >= 9.0 && ts < 10.5)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/golf lead hand 2.png", UriKind.RelativeOrAbsolute); 
            if (ts >= 10.5 && ts < 12.0)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/golf lead hand 3.png", UriKind.RelativeOrAbsolute);
            if (ts >= 12 && ts < 13.5)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/golf trail hand 0.png", UriKind.RelativeOrAbsolute);
            if (ts >= 13.5 && ts < 15)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/golf trail hand 1.png", UriKind.RelativeOrAbsolute);
            if (ts >= 15 && ts < 16.5)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/golf trail hand 2.png", UriKind.RelativeOrAbsolute);
            if (ts >= 16.5 && ts < 18.0)
                src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/golf trail hand 3.png", UriKind.RelativeOrAbsolute);

            // At 18 and above: state 1 shows passed, -1 failed, and anything else shows the last
            // trail-hand image.
            if (ts >= 18.0)
            {
                switch (state)
                {
                    case 0:
                        src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/golf trail hand 3.png", UriKind.RelativeOrAbsolute); break;
                    case 1:
                        src = new Uri("pack://application:,,,/Core;component/Images/Calibration/Calibration Passed.png", UriKind.RelativeOrAbsolute); break;
                    case -1:
                        src = new Uri("pack://application:,,,/Core;component/Images/Calibration/Calibration Failed.png", UriKind.RelativeOrAbsolute); break;
                    default:
                        src = new Uri("pack://application:,,,/Core;component/Images/CalibrationNew/golf trail hand 3.png", UriKind.RelativeOrAbsolute); break;
                }
            }
            return src;
        }

        /// <summary>
        /// Runs from the throttler. It is skipped during playback and dispatches
        /// ChangeChartVisibleDurationAct only when the frame range differs from the last one sent,
        /// so repeated redraws of the same range send nothing.
        /// </summary>
        private void SendChartRange()
        {
            if (_playerStatus == PlayerStatus.Play) return;
            var newValue = GetChartPosition().FrameRange;
            if (!newValue.Equals(_sentChartRange))
            {
                _dispatcher.Dispatch(new ChangeChartVisibleDurationAct(newValue));
                _sentChartRange = newValue;
            }
        }

        /// <summary>
        /// Dragging works only with the left button held while the player is stopped; position is
        /// taken relative to the chart panel, even though the event is hooked on its parent.
        /// </summary>
        private void MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed || _playerStatus != PlayerStatus.Stop) return;
            var cur = e.GetPosition(_chartAreaControl);
            ShiftChart(cur);
        }

        /// <summary>
        /// Every non-right click clears the marker selection, records the press point for dragging
        /// and dispatches the clicked frame as the new current frame.
        /// </summary>
        private void MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right) return;
            _markerDrawer.ClearSelectedMarker();

            var downPosition = e.GetPosition(_chartAreaControl);
            _downCoord = downPosition;

            var downFrameNo = _positionCalculator.GetFrameNoByCoord(downPosition.X, GetChartPosition(), _sizes);
            _downFrameNo = downFrameNo;
            _dispatcher.Dispatch(new ChangeCurrentFrameAct(downFrameNo));
        }

        /// <summary>
        /// The flag is set and cleared under the lock, but the shift itself runs outside it. Only
        /// one shift runs at a time, and moves arriving meanwhile are discarded, not replayed.
        /// </summary>
        private void ShiftChart(Point coord)
        {
            lock (_shiftLock)
            {
                if (_isShifting)
                {
                    return;
                }
                _isShifting = true;
            }
            var frameDiff = GetFrameDiff(coord, _downCoord);
            var range = GetChartPosition();
            // The range is recomputed around the frame under the last press point, with the drag
            // distance passed as Shift.
            range.CurrentFrameNo = _downFrameNo;
            range = _rangeCalculator.Calc(new CalcChartPositionArgs
            {
                Sizes = _sizes,
                PlayerStatus = PlayerStatus.Stop,
                VisibleDurationSec = range.VisibleDurationSec,
                CurrentFrameNo = _downFrameNo,
                Shift = frameDiff
            }, range);
            UpdateChartPosition(range);
            // Moving the reference point and frame forward makes each MouseMove apply only the
            // distance since the previous move.
            _downCoord = coord;
            _downFrameNo = range.CurrentFrameNo;

            lock (_shiftLock)
            {
                _isShifting = false;
            }
        }

        /// <summary>
        /// Converts horizontal pixels to frames in proportion to the work width. With a width of
        /// 500, a drag from x 300 (p2) to 200 (p1) gives a ratio of 0.2; with 1000 frames in range
        /// that is a shift of 200 frames. Dragging the other way gives a negative value.
        /// </summary>
        private int GetFrameDiff(Point p1, Point p2)
        {
            var ratio = (p2.X - p1.X) / _sizes.Work.Width;
            return Convert.ToInt32(GetChartPosition().FrameRange.Count * ratio);
        }

        /// <summary>
        /// A white vertical marker for the current frame, at coordinates already computed by the
        /// data calculator.
        /// </summary>
        private void DrawCurrentFrameLine(Panel chartCanvas, ChartData data)
        {
            var line = new Line
            {
                Stroke = new SolidColorBrush(Colors.White),
                X1 = data.CurrentFrame.X1,
                Y1 = data.CurrentFrame.Y1,
                X2 = data.CurrentFrame.X2,
                Y2 = data.CurrentFrame.Y2,
                StrokeThickness = 2
            };
            chartCanvas.Children.Add(line);
        }

        /// <summary>
        /// The total-force chart draws only the Left series, in light blue; otherwise Left is red
        /// and Right is green.
        /// </summary>
        void DrawLines(Panel chartCanvas, ChartData data)
        {
            if (_useTotalForce)
            {
                DrawLine(chartCanvas, AppColor.LightBlue, data.Left);
            }
            else
            {
                DrawLine(chartCanvas, AppColor.Red, data.Left);
                DrawLine(chartCanvas, AppColor.Green, data.Right);
            }
        }

        /// <summary>
        /// Points are joined in the order given, so the data calculator must supply them in time
        /// order.
        /// </summary>
        private void DrawLine(Panel chartCanvas, Color color, IList<Point> points)
        {
            var newLine = new Polyline
            {
                Stroke = new SolidColorBrush(color),
                StrokeThickness = 2,
                StrokeLineJoin = PenLineJoin.Round,
                StrokeMiterLimit = 30
            };
            foreach (var p in points)
            {
                newLine.Points.Add(p);
            }
            chartCanvas.Children.Add(newLine);
        }

        /// <summary>
        /// Each of the student's balance targets is a dashed line across the work area at its
        /// height in percent, with its percent as a header at the left.
        /// </summary>
        private void DrawBalanceTargets()
        {
            var lines = new Golf.Chart.Paint.LineDrawer(_chartAreaControl).Set(ChartColors.BalanceTargetHeader);
            foreach (var target in _balanceTargets)
            {
                var y = _sizes.GetYByPercent(target.Percent);
                lines.DrawHorizontalDash(new Point(_sizes.Work.Left, y), _sizes.Work.Right);
                var header = new Label { Content = $"{target.Percent:0}%", Foreground = Brushes.White, Background = new SolidColorBrush(ChartColors.BalanceTargetHeader), Padding = new Thickness(2, 0, 2, 0) };
                Canvas.SetLeft(header, _sizes.Work.Left);
                // Raised by 8 so the header sits roughly centred on the dashed line.
                Canvas.SetTop(header, y - 8);
                _chartAreaControl.Children.Add(header);
            }
        }

        /// <summary>
        /// Detaches the three handlers added in the constructor, so the parent and panel no longer
        /// hold this instance.
        /// </summary>
        public void Dispose()
        {
            if (_chartAreaControl == null) return;
            var parent = (FrameworkElement)_chartAreaControl.Parent;
            parent.MouseDown -= MouseDown;
            parent.MouseMove -= MouseMove;
            _chartAreaControl.SizeChanged -= ChartAreaSizeChanged;
        }
    }
}
