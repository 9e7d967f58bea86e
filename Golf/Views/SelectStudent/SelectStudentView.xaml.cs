/*
 * Code-behind for the student selection view; it only loads the XAML.
 */
using System.Windows.Controls;

namespace Golf.Views.SelectStudent
{
    public partial class SelectStudentView : UserControl
    {
        public SelectStudentView()
        {
            InitializeComponent();
        }
    }
}
