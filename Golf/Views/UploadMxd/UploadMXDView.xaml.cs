/*
 * Hosts the MXD upload form and passes its view model a file picker delegate, so the view model
 * gets a path without opening WinForms dialogs itself.
 */
using System.Windows.Controls;

using DialogResult = System.Windows.Forms.DialogResult;

namespace Golf.Views.UploadMxd
{
    public partial class UploadMxdView : UserControl
    {
        public UploadMxdView()
        {
            InitializeComponent();
            DataContext = new UploadMxdViewModel(OpenFileDialog);
        }

        private string OpenFileDialog()
        {
            var dialog = new System.Windows.Forms.OpenFileDialog()
            {
                Filter = "CSF files(*.mxd)|*.mxd",
                Multiselect = false
            };
            var result = dialog.ShowDialog();
            // A cancelled or closed dialog yields an empty string rather than null.
            return result != DialogResult.OK ? string.Empty : dialog.FileName;
        }
    }
}
