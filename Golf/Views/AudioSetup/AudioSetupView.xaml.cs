using System.Windows.Controls;

namespace Golf.Views.AudioSetup
{
    /// <summary>
    /// Interaction logic for AudioSetupView.xaml
    /// </summary>
    public partial class AudioSetupView : UserControl
    {
        /// <summary>
        /// Code-behind stays empty; any behaviour must come from the XAML or bindings.
        /// </summary>
        public AudioSetupView()
        {
            // Builds the XAML-declared Grid; without this call the control renders nothing.
            InitializeComponent();
        }
    }
}
