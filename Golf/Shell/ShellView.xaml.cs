/*
 * The main window: the toolbar above the Space canvas that holds the panels. It passes key presses
 * to the shortcut handler, shows the progress runner's caption, arranges the panels (as laid out
 * before for this canvas size, else anew, and saved) when it is shown and resized, and on closing
 * lets the app finish its session first: the AppClosingAct's action backs the data up and closes
 * once the Closing event has returned (WPF refuses Close() inside it).
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using BrisaVo.App;
using BrisaVo.App.Acts.Store;
using Golf.Acts;
using Golf.Bl.Tools;
using Golf.Core;
using Golf.Repo.Configs;
using Golf.Tools;
using Golf.Tools.ViewArrange;

namespace Golf.Shell
{
    public partial class ShellView : Window, IProgressBarView
    {
        private ViewArranger _arranger;
        private bool _isClosingDone;

        public ShellView()
        {
            InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            _arranger = Di.Get<ViewArranger>();
            Di.Get<IProgressRunner>().Setup(this);
            KeyDown += (s, e) => Di.Get<IShortCutHandler>().Handle(e.Key);
            Space.SizeChanged += (s, e) => arrange();
            Loaded += (s, e) => Dispatcher.BeginInvoke(new Action(arrange));
            Closing += closing;
        }

        void IProgressBarView.Show(string caption)
        {
            Progress.Text = caption;
            Progress.Visibility = Visibility.Visible;
        }

        void IProgressBarView.Hide()
        {
            Progress.Visibility = Visibility.Collapsed;
        }

        private void arrange()
        {
            var views = Di.Get<IViewNavigator>().GetChildren();
            if (views.Any(x => x.IsVisible))
                _arranger.Arrange(views, Space, false);
        }

        private void closing(object sender, CancelEventArgs e)
        {
            if (_isClosingDone)
                return;

            e.Cancel = true;
            Di.Get<IDispatcher>().Dispatch(new AppClosingAct(() => Di.Get<IUiThread>().Execute(() =>
            {
                _isClosingDone = true;
                DiRepoModule.CloseAppBackUp();
                Dispatcher.BeginInvoke(new Action(Close));
            })));
        }
    }
}
