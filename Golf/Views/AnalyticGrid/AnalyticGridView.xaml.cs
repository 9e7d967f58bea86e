/*
 * Shows the swing analysis of one recorded session as a two-column name and value table. When the
 * view loads, the view model takes the session from AnalyticGridArgs and runs it through the swing
 * analyzer. On success it fills Rows for the grid; otherwise it shows a warning and closes the
 * view. Exceptions thrown inside the analysis step are shown as an error dialog, and the view
 * stays open with an empty table.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Golf.Core;
using Golf.Model.Analytics;
using Golf.Model.Sessions;
using Golf.Tools.MessageDialogView;
using BrisaVo.App;
using System;
using System.Windows;
using System.Windows.Threading;

namespace Golf.Views.AnalyticGrid
{
    public class AnalyticGridArgs
    {
        public ISession Session { get; set; }
    }

    /// <summary>
    /// One table line; an entry with an empty name and value serves as a blank spacer between
    /// groups.
    /// </summary>
    public class AnalyticGridRow
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public AnalyticGridRow(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
    /// <summary>
    /// Interaction logic for AnalyticGridView.xaml
    /// </summary>
    public partial class AnalyticGridView : UserControl
    {
        public AnalyticGridView()
        {
            InitializeComponent();
        }
    }

    public class AnalyticGridViewModel : BaseViewModel
    {
        private readonly ISwingAnalyzer _swingAnalyzer;
        private readonly IMessageDialog _messageDialog;
        /// <summary>
        /// Both services come from the container, and the analysis itself waits for Loaded so that
        /// Arguments has been set.
        /// </summary>
        public AnalyticGridViewModel()
        {
            _swingAnalyzer = Di.Get<ISwingAnalyzer>();
            _messageDialog = Di.Get<IMessageDialog>();

            Loaded = new Command(Load);
            Rows = new ObservableCollection<AnalyticGridRow>();
        }

        /// <summary>
        /// Created once and only cleared and refilled, so the grid's binding to this collection
        /// stays attached.
        /// </summary>
        public ObservableCollection<AnalyticGridRow> Rows { get; }

        private void Load()
        {
            var args = (AnalyticGridArgs)Arguments;

            // A null Session or analyzer failure is caught below and reported through the error
            // dialog instead of closing the view.
            try
            {
                SwingAnalyzeResult res = _swingAnalyzer.Analyze(args.Session);
                var isSuccess = res.Status == SwingAnalyzeStatus.Success;
                if (isSuccess)
                    DisplayResult(res);
                else
                {
                    // Every non-success status closes the view after the warning, so the user
                    // never sees a half-empty grid.
                    ShowWarning(res);
                    CloseView.Invoke();
                }
            }
            catch (Exception ex)
            {
                _messageDialog.Error(ex);
            }
        }

        /// <summary>
        /// NoArm and NoSpine share one message; any other non-success status shows nothing before
        /// the view closes.
        /// </summary>
        private void ShowWarning(SwingAnalyzeResult res)
        {
            switch (res.Status)
            {
                case SwingAnalyzeStatus.ToShort:
                    _messageDialog.Warning("Session is too short to analyze.");
                    break;
                case SwingAnalyzeStatus.NoArm:
                    _messageDialog.Warning("Can not extract swing data. Please stand steady before the swing.");
                    break;
                case SwingAnalyzeStatus.NoSpine:
                    _messageDialog.Warning("Can not extract swing data. Please stand steady before the swing.");
                    break;
            }
        }

        private void DisplayResult(SwingAnalyzeResult res)
        {
            Rows.Clear();
            // Balance values are percentages shown as a split; for example 62.4 prints as "62 :
            // 38", since 100 - 62.4 = 37.6 rounds to 38 under N0.
            Rows.Add(new AnalyticGridRow("Back Balance", $"{res.BackWeightBalance:N0} : {(100 - res.BackWeightBalance):N0}"));
            // Weight ratios show two decimals and times three decimals in seconds.
            Rows.Add(new AnalyticGridRow("Back Weight", $"{res.PreMinRatio:N2}"));
            Rows.Add(new AnalyticGridRow("Back Time", $"{res.BackTime:N3} s"));
            Rows.Add(new AnalyticGridRow("", ""));
            Rows.Add(new AnalyticGridRow("Hit Balance", $"{res.HitBalance:N0} : {(100 - res.HitBalance):N0}"));
            Rows.Add(new AnalyticGridRow("Hit Weight", $"{res.HitWeightRatio:N2}"));
            Rows.Add(new AnalyticGridRow("", ""));
            Rows.Add(new AnalyticGridRow("Front Balance", $"{res.FrontWeightBalance:N0} : {(100 - res.FrontWeightBalance):N0}"));
            Rows.Add(new AnalyticGridRow("Front Weight", $"{res.PostMinRatio:N2}"));
            Rows.Add(new AnalyticGridRow("Front Time", $"{res.FrontTime:N3} s"));
            Rows.Add(new AnalyticGridRow("", ""));
            Rows.Add(new AnalyticGridRow("Swing Time", $"{res.SwingTime:N3} s"));
            // Body movement figures are shown in inches, feet per second and degrees as the
            // analyzer reports them.
            Rows.Add(new AnalyticGridRow("Body Move Range", $"{res.SwingCogRangeIn:N2} in"));
            Rows.Add(new AnalyticGridRow("Body Move Speed", $"{res.SwingSpeedFeetSec:N1} ft/sec"));
            Rows.Add(new AnalyticGridRow("Body Move Angle", $"{res.SwingCogAngle:N1} degrees"));
        }
    }
}
