/*
 * Derives the layout from a canvas's rendered size: the work area sits 40 px in from the top and
 * left, 15 px from the right and 30 px from the bottom.
 */
namespace Golf.Chart.Balance {

    using System.Windows;

    using Core;

    using Paint;

    public class ChartSizeCalculator
    {

        public ChartSizes Calc(FrameworkElement chartCanvas)
        {
            var size = new Size(chartCanvas.ActualWidth, chartCanvas.ActualHeight);
            return new ChartSizes
            {
                BottomLedgeHeight = 30,
                UiSize = size,
                Work = new RectArea(40, size.Width - 15 , size.Height - 30, 40)
            };
        }
    }
}
