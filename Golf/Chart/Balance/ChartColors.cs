/*
 * Shared static colours for axis lines, axis text and balance target headers.
 */
namespace Golf.Chart.Balance {

    using System.Windows.Media;

    public class ChartColors {

        public static Color AxesLines = Color.FromRgb(84, 101, 126);
        public static Color AxesText = Color.FromRgb(173, 185, 202);
        public static Color BalanceTargetHeader = Colors.CornflowerBlue;
    }
}
