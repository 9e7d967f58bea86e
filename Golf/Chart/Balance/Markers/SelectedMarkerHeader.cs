/*
 * Draws a glowing colored border the same size as a marker header and at the same canvas position.
 * Creating one also records that header's id as the selected marker in GolfConfig.App.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Golf.Model.Configs;

namespace Golf.Chart.Balance.Markers
{
    public class SelectedMarkerHeader : Border
    {
        private const int THICKNESS = 2;
        private const int CORNER_RADIUS = 5;

        public SelectedMarkerHeader(MarkerHeader target, Color color)
        {
            Build(target, color);
        }

        private void Build(MarkerHeader target, Color color)
        {
            BorderThickness = new Thickness(THICKNESS);
            BorderBrush = new SolidColorBrush(color);
            Height = target.Height;
            Width = target.Width;
            CornerRadius = new CornerRadius(CORNER_RADIUS);
            var dropShadowEffect = new DropShadowEffect
            {
                ShadowDepth = 0,
                Color = color,
                Opacity = 1,
                BlurRadius = 10
            };
            Effect = dropShadowEffect;
            // Copies the position only once, so it does not follow a header that is moved later.
            Canvas.SetTop(this, Canvas.GetTop(target));
            Canvas.SetLeft(this, Canvas.GetLeft(target));
            // Selection is recorded as a side effect of construction. ClearSelectedMarker resets
            // it.
            GolfConfig.App.SelectedMarkerId = target.Id;
        }
    }
}
