/*
 * Builds a marker's header, a 60 by 40 grid with a rounded colored rectangle, the label name and
 * the marker's time. The header is positioned on the canvas centered on the marker's x and on the
 * work area's top edge. It carries the marker id from the model's Tag so MarkerDrawer can map UI
 * events back to the marker.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Golf.Paint;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace Golf.Chart.Balance.Markers
{
    public class MarkerHeader : Grid
    {
        private const int RECTANGLE_SIZE_X = 60;
        private const int RECTANGLE_SIZE_Y = 40;
        private const int RECTANGLE_RADIUS = 5;
        private const double OPACITY = 0.8;
        private const int FONT_SIZE = 12;

        public MarkerHeader(LinePaintModel model, ChartSizes sizes)
        {
            Build(model, sizes);
        }

        /// <summary>
        /// Filled from model.Tag, which MarkerDataCalculator sets to the marker's id, and used to
        /// find the marker on drag, delete and reselection.
        /// </summary>
        public string Id { get; private set; }

        private void Build(LinePaintModel model, ChartSizes sizes)
        {
            var rectangle = new Rectangle
            {
                Fill = new SolidColorBrush(model.Color),
                Height = RECTANGLE_SIZE_Y,
                Width = RECTANGLE_SIZE_X,
                RadiusX = RECTANGLE_RADIUS,
                RadiusY = RECTANGLE_RADIUS
            };
            var name = new Label
            {
                Foreground = new SolidColorBrush(model.ForegroundColor),
                FontSize = FONT_SIZE,
                Content = model.Label,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            // Bottom alignment is how MarkerDrawer tells this label from the name label when it
            // updates the time during a drag.
            var time = new Label
            {
                Foreground = new SolidColorBrush(model.ForegroundColor),
                FontSize = FONT_SIZE,
                Content = model.Time,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom
            };
            Height = RECTANGLE_SIZE_Y;
            Width = RECTANGLE_SIZE_X;
            Opacity = OPACITY;
            Id = model.Tag;
            // Offsetting by half the size centers the header on Work.Top and on the line's x.
            Canvas.SetTop(this, sizes.Work.Top - (rectangle.Height / 2));
            Canvas.SetLeft(this, model.X2 - rectangle.Width / 2);
            Children.Add(rectangle);
            Children.Add(name);
            Children.Add(time);
        }
    }
}
