/*
 * Configures the settings view for the running edition. It reads the application type from the
 * dependency container at construction and sets the visibility of two named elements, GroupTwo and
 * Background. GroupTwo is shown only for Synergy and Background only for Pro. Every other type,
 * including values not listed, collapses both.
 */
using Golf.Bl.Apps.Stores;
using BrisaVo.App;
using System.Windows.Controls;

namespace Golf.Views.AppSettings
{
    /// <summary>
    /// Interaction logic for AppSettingsView.xaml
    /// </summary>
    public partial class AppSettingsView : UserControl
    {
        public AppSettingsView()
        {
            // The named elements exist only after InitializeComponent builds the XAML tree, so the
            // switch has to come after it.
            InitializeComponent();
            // The type is read once, so a later change to it does not update these visibilities.
            switch (Di.Get<IAppCurrent>().Type)
            {
                case AppCurrentType.Kiosk:
                    GroupTwo.Visibility = System.Windows.Visibility.Collapsed;
                    Background.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case AppCurrentType.Lite:
                    GroupTwo.Visibility = System.Windows.Visibility.Collapsed;
                    Background.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case AppCurrentType.Pro:
                    GroupTwo.Visibility = System.Windows.Visibility.Collapsed;
                    Background.Visibility = System.Windows.Visibility.Visible;
                    break;
                case AppCurrentType.Business:
                    GroupTwo.Visibility = System.Windows.Visibility.Collapsed;
                    Background.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case AppCurrentType.Synergy:
                    GroupTwo.Visibility = System.Windows.Visibility.Visible;
                    Background.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                default:
                    Background.Visibility = System.Windows.Visibility.Collapsed;
                    GroupTwo.Visibility = System.Windows.Visibility.Collapsed;
                    break;
            }
        }
    }
}
