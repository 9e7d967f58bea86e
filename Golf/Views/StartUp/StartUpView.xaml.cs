/*
 * The start-up screen shown while the program starts: the program's name and version.
 */
using System.Windows.Controls;

namespace Golf.Views.StartUp
{
    public partial class StartUpView : UserControl
    {
        public StartUpView()
        {
            InitializeComponent();
        }
    }
}
