/*
 * Draws markers onto a chart panel and lets the user drag them. Draw asks MarkerDataCalculator for
 * line and crop models and adds a header, a dashed line and rectangles to the panel. It keeps each
 * header's line in _headerToLineMap so drags and opacity changes move both together. Mouse
 * handlers drag a header while playback is stopped or paused, and a drop far outside the chart
 * deletes the marker. Otherwise the drop writes the new time and frame into the shared marker
 * list. Every list change is dispatched as MarkersWereChangedAct, and the selected marker's id
 * lives in GolfConfig.App so the selection survives redraws.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Golf.Acts;
using Golf.Bl.Acts;
using Golf.Bl.Sessions;
using Golf.Extensions;
using Golf.Model;
using Golf.Model.Configs;
using Canvas = System.Windows.Controls.Canvas;
using Label = System.Windows.Controls.Label;
using Line = System.Windows.Shapes.Line;
using Point = System.Windows.Point;

namespace Golf.Chart.Balance.Markers
{
    public class MarkerDrawer
    {
        /// <summary>
        /// Pixels beyond the UI bounds a drop must reach before it counts as a delete.
        /// </summary>
        private const int DELETE_THRESHOLD = 50;
        private const int STROKE_DASH_ARRAY = 8;
        private readonly System.Windows.Controls.Panel _chartAreaControl;
        /// <summary>
        /// The caller's list, changed in place by deletes and drags and sent out with each change.
        /// </summary>
        private readonly IList<Marker> _markers;
        private readonly PositionCalculator _positionCalculator;
        private readonly BrisaVo.App.Acts.Store.IDispatcher _dispatcher;
        private SelectedMarkerHeader _selectedMarkerHeader;
        private ChartSizes _sizes;
        private bool _isMarkerMoving;
        private bool _isMarkerMoved;
        private ChartRange _chartRange;
        private PlayerStatus _playerStatus;
        private readonly MarkerDataCalculator _dataCalculator;
        private readonly Dictionary<MarkerHeader, Line> _headerToLineMap = new Dictionary<MarkerHeader, Line>();

        /// <summary>
        /// The dispatcher comes from the DI container rather than from the caller.
        /// </summary>
        public MarkerDrawer(System.Windows.Controls.Panel chartAreaControl, IList<Marker> markers, PositionCalculator positionCalculator)
        {
            _dispatcher = BrisaVo.App.Di.Get<BrisaVo.App.Acts.Store.IDispatcher>();
            _chartAreaControl = chartAreaControl;
            _dataCalculator = new MarkerDataCalculator();
            _markers = markers;
            _positionCalculator = positionCalculator;
        }

        public void SetStatus(PlayerStatus status)
        {
            _playerStatus = status;
        }

        /// <summary>
        /// Draw reads _sizes and _chartRange, so SetSize and SetChartPosition must be called before
        /// it.
        /// </summary>
        public void SetSize(ChartSizes sizes)
        {
            _sizes = sizes;
        }

        public void SetChartPosition(ChartRange chartRange)
        {
            _chartRange = chartRange;
        }

        public void Draw(ChartData data)
        {
            IList<Golf.Paint.LinePaintModel> markers = _dataCalculator.CalcMarkers(_markers, data.FormulaData, _sizes, _chartRange.VisibleDurationSec);
            IList<Golf.Paint.RectanglePaintModel> cropAreas = _dataCalculator.CalcCropAreas(_markers, data.FormulaData, _sizes, _chartRange.VisibleDurationSec);
            // The canvas was cleared for this draw, so the headers of the last one are gone.
            _headerToLineMap.Clear();
            foreach (var marker in markers)
            {
                var markerHeader = new MarkerHeader(marker, _sizes);
                var markerLine = new Line
                {
                    Stroke = new SolidColorBrush(marker.Color),
                    X1 = marker.X1,
                    Y1 = marker.Y1 + markerHeader.Height / 2,
                    X2 = marker.X2,
                    Y2 = marker.Y2,
                    StrokeThickness = 1,
                    StrokeDashArray = new DoubleCollection(new double[] { STROKE_DASH_ARRAY })
                };
                // Removing before adding keeps each handler attached only once.
                markerHeader.MouseLeftButtonDown -= MarkerHeaderOnMouseDown;
                markerHeader.MouseLeftButtonDown += MarkerHeaderOnMouseDown;
                markerHeader.MouseMove -= MarkerHeaderOnMouseMove;
                markerHeader.MouseMove += MarkerHeaderOnMouseMove;
                markerHeader.MouseUp -= MarkerHeaderOnMouseUp;
                markerHeader.MouseUp += MarkerHeaderOnMouseUp;
                _chartAreaControl.Children.Add(markerHeader);
                _chartAreaControl.Children.Add(markerLine);
                _headerToLineMap.Add(markerHeader, markerLine);
            }

            // Rectangles are added after the headers and lines, so at equal z-index they paint
            // over them.
            foreach (var cropArea in cropAreas)
            {
                var rectangle = new Rectangle
                {
                    Fill = cropArea.Color.ToBrush(),
                    Width = cropArea.Width,
                    Height = cropArea.Height
                };
                _chartAreaControl.Children.Add(rectangle);
                Canvas.SetLeft(rectangle, cropArea.Left);
                Canvas.SetTop(rectangle, cropArea.Top);
            }

            // Puts the selection border back on the header whose id is stored, because the
            // previous border was cleared along with the canvas.
            SetSelectedMarker();
        }

        private void UpdateOpacity(MarkerHeader element, double opacity)
        {
            element.Opacity = opacity;
            _headerToLineMap.TryGetValue(element, out Line markerLine);
            if (markerLine != null)
            {
                markerLine.Opacity = opacity;
            }
        }

        /// <summary>
        /// First throws if no marker has this id. When the last crop marker is gone, a separate act
        /// lets listeners drop their crop state.
        /// </summary>
        private void DeleteMarker(string id)
        {
            var marker = _markers.First(t => t.Id == id);
            _markers.Remove(marker);
            _dispatcher.Dispatch(new MarkersWereChangedAct(_markers));
            GolfConfig.App.SelectedMarkerId = null;

            if (!_markers.Any(m => m.Label.IsCrop))
            {
                _dispatcher.Dispatch(Act.CROP_MARKERS_REMOVED);
            }
        }

        public void ClearSelectedMarker()
        {
            GolfConfig.App.SelectedMarkerId = null;
            if (_selectedMarkerHeader != null)
            {
                _chartAreaControl.Children.Remove(_selectedMarkerHeader);
                _selectedMarkerHeader = null;
            }
        }

        /// <summary>
        /// Building SelectedMarkerHeader also stores the target's id as the selected marker.
        /// </summary>
        private void AddSelectedMarker(MarkerHeader target, Color color)
        {
            _selectedMarkerHeader = new SelectedMarkerHeader(target, color);
            _chartAreaControl.Children.Add(_selectedMarkerHeader);
        }

        /// <summary>
        /// Clamps x to the chart, centers the header on it and moves its line. It finds the time
        /// label by the bottom alignment MarkerHeader gives it, so the shown time follows the drag.
        /// </summary>
        private void UpdateMarkerPosition(MarkerHeader target, double x)
        {
            var positionX = _sizes.CheckXPosBoundaries(x);
            Canvas.SetLeft(target, positionX - target.Width / 2);
            var time = target.Children.OfType<Label>()
                .FirstOrDefault(l => l.VerticalAlignment == VerticalAlignment.Bottom);
            if (time != null)
            {
                var timeInSeconds = _positionCalculator.GetTimeByCoord(x, _chartRange, _sizes);
                time.Content = timeInSeconds.ToTimeString();
            }

            _headerToLineMap.TryGetValue(target, out Line markerLine);
            if (markerLine != null)
            {
                markerLine.X1 = positionX;
                markerLine.X2 = positionX;
            }
        }

        private void SetSelectedMarker()
        {
            if (GolfConfig.App.SelectedMarkerId != null)
            {
                var existingMarker = _chartAreaControl.Children.OfType<MarkerHeader>()
                    .FirstOrDefault(m => m.Id == GolfConfig.App.SelectedMarkerId);
                if (existingMarker != null)
                {
                    AddSelectedMarker(existingMarker, Colors.White);
                }
            }
        }

        /// <summary>
        /// Example: with a UI width of 800, a drop counts as outside only below X = -50 or above X
        /// = 850.
        /// </summary>
        private bool IsPositionOutOfChart(Point position)
        {
            return position.Y < -DELETE_THRESHOLD || position.X < -DELETE_THRESHOLD ||
                   position.Y > _sizes.UiSize.Height + DELETE_THRESHOLD ||
                   position.X > _sizes.UiSize.Width + DELETE_THRESHOLD;
        }

        /// <summary>
        /// Time comes from the clamped x and the frame number from the raw x, and the change is
        /// then dispatched.
        /// </summary>
        private void UpdateMarker(string id, double x)
        {
            var marker = _markers.First(t => t.Id == id);
            var positionX = _sizes.CheckXPosBoundaries(x);
            marker.TimeInSeconds = _positionCalculator.GetTimeByCoord(positionX, _chartRange, _sizes);
            marker.FrameNo = _positionCalculator.GetFrameNoByCoord(x, _chartRange, _sizes);
            _dispatcher.Dispatch(new MarkersWereChangedAct(_markers));
        }

        /// <summary>
        /// Handles moves only while a drag is active and the left button is down. An orange-red
        /// border warns that dropping at this position will delete the marker.
        /// </summary>
        private void MarkerHeaderOnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            e.Handled = true;
            if (_isMarkerMoving && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                if (sender is MarkerHeader item)
                {
                    _isMarkerMoved = true;
                    var position = e.GetPosition(_chartAreaControl);
                    UpdateMarkerPosition(item, position.X);
                    ClearSelectedMarker();
                    if (IsPositionOutOfChart(position))
                    {
                        AddSelectedMarker(item, Colors.OrangeRed);
                    }
                }
            }
        }

        /// <summary>
        /// A press and release without movement only reselects the header. A drop outside the
        /// threshold deletes the marker and returns before the model update. A moved drop writes
        /// the new position and resets _isMarkerMoved for the next drag.
        /// </summary>
        private void MarkerHeaderOnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (_isMarkerMoving)
            {
                if (sender is MarkerHeader item)
                {
                    item.ReleaseMouseCapture();
                    _isMarkerMoving = false;
                    // 0.8 restores the header's normal opacity from MarkerHeader.
                    UpdateOpacity(item, 0.8);
                    AddSelectedMarker(item, Colors.White);
                    var position = e.GetPosition(_chartAreaControl);
                    if (IsPositionOutOfChart(position))
                    {
                        _isMarkerMoved = false;
                        DeleteMarker(item.Id);
                        return;
                    }

                    if (_isMarkerMoved)
                    {
                        UpdateMarker(item.Id, position.X);
                        _isMarkerMoved = false;
                    }
                }
            }
        }

        /// <summary>
        /// Drags start only when playback is stopped or paused. Capturing the mouse keeps move and
        /// up events coming to this header even when the pointer leaves it.
        /// </summary>
        private void MarkerHeaderOnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (sender is MarkerHeader item)
            {
                if (_playerStatus == PlayerStatus.Stopped || _playerStatus == PlayerStatus.PAUSED)
                {
                    ClearSelectedMarker();
                    item.CaptureMouse();
                    UpdateOpacity(item, 0.5);
                    _isMarkerMoving = true;
                }
            }
        }
    }
}
