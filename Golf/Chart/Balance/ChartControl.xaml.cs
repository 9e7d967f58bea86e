/*
 * Code-behind of the chart view. It builds one toolbar button per marker label and turns the
 * canvas's context-menu item into a new balance target at a height percentage. It also turns label
 * clicks and mouse-wheel turns into dispatched chart acts. SetVisibleDuration is the only entry
 * point from outside, and it updates the zoom label.
 */
namespace Golf.Chart.Balance {

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    
    using Acts;
    
    using Bl.Apps.Stores;
    
    using Core;
    
    using Extensions;

    using BrisaVo.App;
    using BrisaVo.App.Acts.Store;
    using BrisaVo.App.Tools;

    using Model;
    using Model.Configs;

    using Repo.Markers;
    
    using Shell;

    public partial class ChartControl {

        private readonly IDispatcher _dispatcher;
        private readonly IAppStore _appStore;

        private readonly ChartSizeCalculator _sizeCalculator;
        private readonly IMarkerLabelRepository _markerLabelRepository;

        private const string PATH_TO_MARKER_SAMPLE = "pack://application:,,,/Core;component/Images/Chart/marker.png";
        
        public ChartControl()
        {
            InitializeComponent();

            _dispatcher = Di.Get<IDispatcher>();
            _appStore = Di.Get<IAppStore>();

            _sizeCalculator = new ChartSizeCalculator();
            _markerLabelRepository = Di.Get<IMarkerLabelRepository>();

            TwoHandsLabel.Content = "Two Hands";

            InitializeToolbarMarkers();
        }

        private void InitializeToolbarMarkers()
        {
            foreach (var label in _markerLabelRepository.Get())
            {
                // Every button gets its own copy of the marker image, recoloured to the label's
                // colour, plus a glowing copy for hover.
                var bitmap = new BitmapImage(
                        new Uri(PATH_TO_MARKER_SAMPLE, UriKind.RelativeOrAbsolute))
                    .ChangeColor(label.Color);

                var markerButton = new ToolbarImageButton
                {
                    Props = new ImageButtonProps { Command = new Command(() => AddMarker(label.ShortCut) ) },
                    Image = bitmap,
                    ImageHover = bitmap.Glow(1.0f),
                    ToolTip = label.Name
                };

                ChartPanel.Children.Add(markerButton);
            }
        }

        private void AddMarker(int key)
        {
            _dispatcher.Dispatch(new MarkerKeyPressedAct(key, DateTime.Now));
        }
        
        private void NewBalanceTargetClick(object sender, RoutedEventArgs e)
        {
            // Reads the pointer position relative to the canvas at the moment the menu item is
            // clicked.
            var position = Mouse.GetPosition(ChartArea);
            var percent = GetPercentByPosition(ChartArea, position.Y);
            var student = _appStore.GetState().Student;

            // The student's list is changed in place, and that same list is then sent with the
            // act.
            var target = new BalanceTarget(IdGenerator.NextId()) { Percent = percent };
            student.BalanceTargets.Add(target);
            _dispatcher.Dispatch(new BalanceTargetsWereChangedAct(student.BalanceTargets));
        }

        private double GetPercentByPosition(FrameworkElement chartCanvas, double position)
        {
            var chartSizes = _sizeCalculator.Calc(chartCanvas);

            // With a 300 px tall canvas, a ledge of 30 and a work top of 40, the divisor is 230,
            // so y = 155 gives (300 − 155 − 30) × 100 / 230 = 50.
            return ((chartCanvas.ActualHeight - position - chartSizes.BottomLedgeHeight) * 100)
                   / (chartCanvas.ActualHeight - chartSizes.BottomLedgeHeight - chartSizes.Work.Top);
        }

        private void ZoomValueClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops the click from bubbling further up.
            e.Handled = true;
            _dispatcher.Dispatch(ChartChangeZoomCommand.CreateZoomDefault());
        }

        private void TwoHandsValueClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            _dispatcher.Dispatch(ChartChangeTypeChartCommand.CreateUseTwoHands());
        }

        private void TotalForceValueClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            _dispatcher.Dispatch(ChartChangeTypeChartCommand.CreateUseTotalForce());
        }
        
        private void grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A positive wheel delta zooms in; a zero or negative delta zooms out.
            var chartZoomAct = e.Delta > 0
                ? ChartChangeZoomCommand.CreateZoomIn()
                : ChartChangeZoomCommand.CreateZoomOut();

            _dispatcher.Dispatch(chartZoomAct);
        }

        public void SetVisibleDuration(double visibleDuration)
        {
            ZoomLabel.Content = FormatZoom(visibleDuration);
        }

        private string FormatZoom(double visibleDuration)
        {
            // Shown as a percentage of the default span with no decimals, so 15 s against a 10 s
            // default reads 150%.
            return (visibleDuration / GolfConfig.Chart.VisibleDurationDefault).ToString("P0");
        }
    }
}
