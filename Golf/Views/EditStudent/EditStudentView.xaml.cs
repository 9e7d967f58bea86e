/*
 * Code-behind for the student edit view; it only loads the XAML.
 */
using System.Windows.Controls;

namespace Golf.Views.EditStudent
{
    public partial class EditStudentView : UserControl
    {
        public EditStudentView()
        {
            InitializeComponent();
        }
    }
}
