/*
 * Code-behind for the session explorer control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Golf.SessionExplorer
{
    public partial class SessionExplorerView : UserControl
    {

        public SessionExplorerView()
        {
            InitializeComponent();
        }
    }
}
