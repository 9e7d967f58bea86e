/*
 * Code-behind of the session details form; it only loads the view's markup.
 */
using System.Windows.Controls;

namespace Golf.SessionDetails
{
    public partial class SessionDetailsView : UserControl
    {
        public SessionDetailsView()
        {
            InitializeComponent();
        }
    }
}
