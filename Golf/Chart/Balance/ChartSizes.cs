/*
 * Maps between vertical percentages and pixel positions in the chart's work area, and clamps
 * coordinates into that area, which sits above a bottom ledge inside the full UI size.
 */
using Golf.Chart.Paint;
using System.Windows;

namespace Golf.Chart.Balance
{
    public class ChartSizes
    {
        /// <summary>
        /// Размер chart (вместе с ledge)
        /// </summary>
        public Size UiSize { get; set; }
        /// <summary>
        /// Высота ledge
        /// </summary>
        public double BottomLedgeHeight { get; set; }
        public RectArea Work { get; set; }        
        public double GetYByPercent(double percent)
        {
            // 0% maps to Work.Bottom and 100% to Work.Bottom minus Work.Height; example: bottom
            // 300, height 200, 25% gives 250.
            return Work.Bottom - (Work.Height / 100 * percent);
        }
        public double GetPercentByY(double absoluteY)
        {
            // Height is measured upward from the UI bottom minus the ledge, so this inverts
            // GetYByPercent only while Work.Bottom equals UiSize.Height minus BottomLedgeHeight;
            // results outside 0..100 are clamped.
            double dY = (UiSize.Height - absoluteY - BottomLedgeHeight); //здесь отсекли ledge
            double percent = dY * 100 / Work.Height;
            
            if(percent < 0)
            {
                return 0;
            }
            else if (percent > 100)
            {
                return 100;
            }
            
            return percent;
        }

        /// <summary>
        /// ограничивает пределами ws
        /// </summary>
        /// <param name="y"></param>
        public double CheckYPosBoundaries(double y)
        {
            // Values beyond either edge snap to that edge; values inside pass through unchanged.
            if (y > Work.Bottom)
            {
                return Work.Bottom;
            }
            else if (y < Work.Top)
            {
                return Work.Top;
            }
            return y;
        }

        /// <summary>
        /// ограничивает пределами ws
        /// </summary>
        /// <param name="x"></param>
        public double CheckXPosBoundaries(double x)
        {
            if (x > Work.Right)
            {
                return Work.Right;
            }
            else if (x < Work.Left)
            {
                return Work.Left;
            }

            return x;
        }
    }
}
