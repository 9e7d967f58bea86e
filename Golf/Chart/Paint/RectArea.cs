/*
 * Immutable rectangle held as its four edge coordinates, with width and height computed once as
 * absolute differences so they stay non-negative whichever edge is larger.
 */
namespace Golf.Chart.Paint {
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public struct RectArea
    {

        /// <summary>
        /// Arguments run top, right, bottom, left.
        /// </summary>
        public RectArea(double top, double right, double bottom, double left)
        {
            Top = top;
            Right = right;
            Bottom = bottom;
            Left = left;
            Width = Math.Abs(Right - left);
            Height = Math.Abs(Top - Bottom);
        }

        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
        public double Left { get; }
        
        public double Width { get; }
        
        public double Height { get; }
    }
}
