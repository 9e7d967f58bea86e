/*
 * Draws a horizontal seek bar: a progress line up to the thumb, an empty line after it, a window
 * for the chart's visible range, and triangle markers. Frame numbers map linearly onto the track
 * width, with _maxFrameNo at the right end. The host switches between empty, normal and disabled
 * modes. Only normal mode hooks MouseDown, which starts a drag; MouseMove stays attached until the
 * button is released or the pointer leaves. During a drag the thumb follows the pointer at once,
 * but the frame is reported through the callback only when the throttler fires.
 */
using Golf.Acts;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Acts;
using Golf.Bl.Formula;
using Golf.Core;
using Golf.Extensions;
using Golf.Model;
using BrisaVo.App;
using BrisaVo.App.Acts;
using BrisaVo.App.Acts.Store;
using BrisaVo.App.Models;
using BrisaVo.App.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Range = BrisaVo.App.Models.Range;


namespace Golf.Player.TrackBar
{
    public partial class TrackBar : UserControl
    {
        /// <summary>
        /// Delay handed to the throttler between pointer moves and the frame change it reports.
        /// </summary>
        private const int THROTTLE_TIMEOUT = 200;
        private readonly Throttler _throttler;

        private int _maxFrameNo;
        private Action<int> _valueChanged;
        private double _movingX;

        private Range _lastRange;
        /// <summary>
        /// Frame the thumb last showed or the user last picked. -1 means none yet, and a resize
        /// then puts the thumb at 0.
        /// </summary>
        private int _lastFrameNo = -1;

        private bool _isEmptyMode;
        private IFormulaPack _pack;

        private List<Polygon> _trackBarMarkers = new List<Polygon>();
        private IList<Marker> _markers;

        public TrackBar()
        {
            InitializeComponent();
            
            MouseLeave += trackMouseLeave;
            MouseUp += trackMouseUp;

            var store = Di.Get<IAppStore>();
            store.SubscribeCommand(Act.CHART_VISIBLE_DURATION_CHANGED, changeVisibleDuration);

            _throttler = Throttler.Create(delayedChangeValue, THROTTLE_TIMEOUT);
        }

        

        /// <summary>
        /// max is the frame drawn at the right end of the track; ShowPosition can raise it later.
        /// </summary>
        public void Init(int max, IFormulaPack formulaPack, IList<Marker> markers)
        {
            _maxFrameNo = max;
            _pack = formulaPack;
            ShowMarkers(markers);
        } 

        /// <summary>
        /// Leaves a blank bar with the thumb at the start and no visible window, and stops mouse
        /// seeking.
        /// </summary>
        public void SetEmptyMode()
        {
            _isEmptyMode = true;
            FrameNoLabel.IsEnabled = false;
            setThumbPosition(0);
            VisibleFrame.Visibility = Visibility.Hidden;
            UnsubscribeFromEvents();
        }

        public void SetNormalMode(Action<int> valueChanged)
        {
            _isEmptyMode = false;
            _valueChanged = valueChanged;
            FrameNoLabel.IsEnabled = true;
            VisibleFrame.Visibility = Visibility.Visible;
            MouseDown += trackMouseDown;
        }

        public void SetDisabledMode()
        {
            _isEmptyMode = false;
            UnsubscribeFromEvents();
        }

        private void UnsubscribeFromEvents()
        {
            MouseMove -= trackMouseMove;
            MouseDown -= trackMouseDown;
        }

        public void ShowPosition( int frameNo)
        {
            // Nothing moves in empty mode, or while the maximum is 0, where calcX would divide by
            // zero.
            if (_isEmptyMode || _maxFrameNo == 0)  
                return;

            var seconds = _pack.Get(frameNo).SessionTime;
             
            Dispatcher.Invoke(() =>
            {
                FrameNoLabel.Content = seconds.ToTimeFormat(); 

                // The time label is refreshed on every call, but the thumb moves only when the
                // frame differs. A frame past the maximum raises the maximum, so the bar keeps up
                // with a growing session.
                if (frameNo != _lastFrameNo)
                {
                    if (frameNo > _maxFrameNo)
                        _maxFrameNo = frameNo;

                    _lastFrameNo = frameNo;
                    var x = calcX(frameNo);
                    setThumbPosition(x);
                }
            });
        }

        public void ShowMarkers(IList<Marker> markers)
        {
            // Old polygons are removed first, so repeated calls such as on resize don't stack
            // copies; null markers leave the track bare.
            _trackBarMarkers.ForEach(x => Track.Children.Remove(x));
            _markers = markers;
            if (markers != null)
            { 
                _trackBarMarkers = markers.Select(createTrackBarMarker).ToList();
                _trackBarMarkers.ForEach(x => Track.Children.Add(x));
            }
        }

        private void changeVisibleDuration(IAct act)
        {
            if (_maxFrameNo < 0)
                return;

            Dispatcher.Invoke(() =>
            {
                var durationAct = (ChangeChartVisibleDurationAct)act;
                // The range is kept so that OnRenderSizeChanged can place the window again at a
                // new width.
                _lastRange = durationAct.Range;
                setVisibleFramePosition();
            });
        }

        private void setVisibleFramePosition()
        {
            var fromX = calcX(_lastRange.From);
            if (double.IsInfinity(fromX))
                return;

            Canvas.SetLeft(VisibleFrame, fromX);
            var toX = calcX(_lastRange.To);
            VisibleFrame.Width = toX - fromX;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // All parts are centred vertically, and every x is recomputed from frame numbers
            // because positions depend on the new width.
            var centerY = ActualHeight / 2;
            Canvas.SetTop(ProgressLine, centerY - (ProgressLine.ActualHeight / 2));
            Canvas.SetTop(EmptyLine, centerY - (EmptyLine.ActualHeight / 2));
            Canvas.SetTop(Thumb, centerY - (Thumb.ActualHeight / 2));
            Canvas.SetTop(VisibleFrame, centerY - (ProgressLine.ActualHeight / 2));
            var x = _lastFrameNo < 0 ? 0 : calcX(_lastFrameNo);
            setThumbPosition(x);
            setVisibleFramePosition();
            ShowMarkers(_markers);
        }

        private void trackMouseMove(object sender, MouseEventArgs e)
        {
            _movingX = e.GetPosition(Track).X; 

            // Only the frame number waits for the throttler; the thumb below moves on every
            // pointer move.
            _throttler.HandleEvent();
            
            setThumbPosition(_movingX);
        }

        private Polygon createTrackBarMarker(Marker marker)
        {
            // Each marker is a filled, downward triangle 8 wide and 10 high. Its tip sits 1 above
            // the top of the progress line, at the marker's frame.
            var x = calcX(marker.FrameNo);
            var offset = 4;
            var height = 10;
            var top = Canvas.GetTop(ProgressLine) - 1;

            var points = new PointCollection
            {
                new Point(x - offset, top - height),
                new Point((x + offset), top - height),
                new Point(x, top)
            };

            var color = marker.Label.Color.ConvertToBrush();
            
            return new Polygon
            { 
                Points = points,
                Stroke = color,
                Fill = color,
            };
        }

        private void delayedChangeValue()
        {
            // The throttler calls from a timer thread; the track's width is read on the UI thread.
            Dispatcher.Invoke(() => _lastFrameNo = calcFrameNo(_movingX));
            // The callback runs after Invoke returns, on the throttler's thread.
            _valueChanged(_lastFrameNo);
        }

        private void trackMouseDown(object sender, MouseButtonEventArgs e)
        {
            var x = e.GetPosition(Track).X;
            var frameNo = calcFrameNo(x);
            if (_lastFrameNo != frameNo)
            {
                _lastFrameNo = frameNo; 
                setThumbPosition(x);
                _valueChanged(_lastFrameNo);
            }


            // Removing before adding keeps a single MouseMove handler, however many presses come
            // before a release.
            MouseMove -= trackMouseMove;
            MouseMove += trackMouseMove;
        }

        private double clampToTrack(double x)
        {
            if (x < 0)
                return 0;
            if (x > Track.ActualWidth)
                return Track.ActualWidth;
            return x;
        }
        private void trackMouseUp(object sender, MouseButtonEventArgs e)
        {
            MouseMove -= trackMouseMove;
        }

        private void trackMouseLeave(object sender, MouseEventArgs e)
        {
            MouseMove -= trackMouseMove;
        }

        private void setThumbPosition(double x)
        {
            x = clampToTrack(x);
            // After x is clamped to 0..width, the progress line fills up to x, the empty line
            // fills the rest, and the thumb is centred on x.
            ProgressLine.Width = x;
            EmptyLine.Width = Track.ActualWidth - x;
            Canvas.SetLeft(EmptyLine, x);
            Canvas.SetLeft(Thumb, x - (Thumb.ActualWidth / 2));
        }

        private double calcX( int frameNo)
        {
            // With a width of 500 and a maximum of 1000, frame 250 lands at 125. Math.Abs keeps x
            // non-negative when the maximum is negative, such as -1.
            return Math.Abs(frameNo * (Track.ActualWidth / _maxFrameNo));
        }
        private int calcFrameNo(double x)
        {
            // Points left of 1 pick frame 0. Other points are clamped and rounded, so x 125 on a
            // 500-wide track with maximum 1000 gives frame 250.
            if (x < 1)
                return 0;
            return Convert.ToInt32((clampToTrack(x) / Track.ActualWidth) * _maxFrameNo);
        }
    }
}
