/*
 * Adds stroked WPF shapes to one panel. Chainable setters fix the brush and thickness, and each
 * draw call creates a new Polyline or Line with the current settings and appends it to the panel's
 * children. Shapes accumulate until those children are cleared.
 */
namespace Golf.Chart.Paint {

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    public class LineDrawer
    {

        private readonly Panel _panel;
        /// <summary>
        /// Stays null until Set is called, and a shape with a null Stroke draws nothing visible.
        /// </summary>
        private SolidColorBrush _brush;
        private double _thickness;

        public LineDrawer(Panel panel)
        {
            _thickness = 1;
            _panel = panel;
        }

        public LineDrawer Set(Color color)
        {
            // One brush is created per call and shared by every shape drawn until the next call.
            _brush = new SolidColorBrush(color);
            return this;
        }

        public LineDrawer SetThickness(double thickness)
        {
            _thickness = thickness;
            return this;
        }

        public void Draw(params Point[] points)
        {
            var polyline = new Polyline
            {
                Stroke = _brush,
                StrokeThickness = _thickness,
                Points = new PointCollection(points)
            };
            _panel.Children.Add(polyline);
        }

        /// <summary>
        /// Draws from the point to x2 along the point's own Y; DrawVertical does the same along X
        /// up to y2.
        /// </summary>
        public void DrawHorizontal(Point point, double x2)
        {
            var line = new Line
            {
                Stroke = _brush,
                X1 = point.X,
                Y1 = point.Y,
                X2 = x2,
                Y2 = point.Y,
                StrokeThickness = _thickness
            };
            _panel.Children.Add(line);
        }
        
        public void DrawHorizontalDash(Point point, double x2)
        {
            // Dash lengths scale with stroke thickness, so at thickness 1 this gives 3 px dashes
            // with 15 px gaps.
            var line = new Line
            {
                Stroke = _brush,
                X1 = point.X,
                Y1 = point.Y,
                X2 = x2,
                Y2 = point.Y,
                StrokeThickness = _thickness,
                StrokeDashArray = new DoubleCollection() { 3, 15 }
            };
            _panel.Children.Add(line);
        }

        public void DrawVertical(Point point, double y2)
        {
            var line = new Line
            {
                Stroke = _brush,
                X1 = point.X,
                Y1 = point.Y,
                X2 = point.X,
                Y2 = y2,
                StrokeThickness = _thickness
            };
            _panel.Children.Add(line);
        }
    }
}
