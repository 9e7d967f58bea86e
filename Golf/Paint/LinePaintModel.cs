/*
 * Holds one line to paint, fixed at construction: its endpoints, a line colour, a separate
 * foreground colour, and three strings (label, time and tag) that go with it. The constructor
 * takes both colours apart, with foregroundColor last.
 */
using System.Windows.Media;

namespace Golf.Paint
{
    public class LinePaintModel
    {
        public Color Color { get; }
        public Color ForegroundColor { get; }
        public double X1 { get; }
        public double Y1 { get; }
        public double X2 { get; }
        public double Y2 { get; }
        public string Label { get; }
        public string Time { get; }
        public string Tag { get; }

        public LinePaintModel(double x1, double y1, double x2, double y2, Color color, string label, string time, string tag, Color foregroundColor)
        {
            Color = color;
            X1 = x1;
            Y1 = y1;
            X2 = x2;
            Y2 = y2;
            Label = label;
            Time = time;
            Tag = tag;
            ForegroundColor = foregroundColor;
        }
    }
}
