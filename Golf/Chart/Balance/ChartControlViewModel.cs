/*
 * Holds the chart toolbar's button models, each wrapping a Command built around a ready-made chart
 * act. The acts cover zoom in or out, default or putter Y scale, and two-hands or total-force
 * chart type.
 */
namespace Golf.Chart.Balance {

    using Acts;
    using Core;
    
    public class ChartControlViewModel : BaseViewModel {

        public ImageButtonProps ZoomIn { get; set; }
        public ImageButtonProps ZoomOut { get; set; }
        public ImageButtonProps UseDefaultY { get; set; }
        public ImageButtonProps UsePutterY { get; set; }
        public ImageButtonProps UseTwoHandsChart { get; set; }
        public ImageButtonProps UseTotalForceChart { get; set; }

        public ChartControlViewModel()
        {
            // In the designer every button property stays null, so no commands or acts are built
            // there.
            if (InDesignMode()) 
                return;

            ZoomIn = new ImageButtonProps { Command = new Command(ChartChangeZoomCommand.CreateZoomIn()) };
            ZoomOut = new ImageButtonProps { Command = new Command(ChartChangeZoomCommand.CreateZoomOut()) };

            UseDefaultY = new ImageButtonProps { Command = new Command(ChartChangeScaleYCommand.CreateUseDefault()) };
            UsePutterY = new ImageButtonProps { Command = new Command(ChartChangeScaleYCommand.CreateUsePutter()) };

            UseTwoHandsChart = new ImageButtonProps { Command = new Command(ChartChangeTypeChartCommand.CreateUseTwoHands()) };
            UseTotalForceChart = new ImageButtonProps { Command = new Command(ChartChangeTypeChartCommand.CreateUseTotalForce()) };
        }
    }
}
