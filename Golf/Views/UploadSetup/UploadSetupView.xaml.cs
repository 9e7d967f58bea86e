/*
 * Code-behind for the upload setup form that loads its layout and filters typed text down to
 * digits.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace Golf.Views.UploadSetup
{
    public partial class UploadSetupView : UserControl
    {
        public UploadSetupView()
        {
            InitializeComponent();
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            var regex = new Regex("[^0-9]+");
            // Marking the event handled drops any input with a non-digit, such as "5a".
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
