/*
 * Code-behind of the baseball sensor-grip panel; it only loads the view's markup.
 */
using System.Windows.Controls;

namespace Golf.Player.SensorGripBaseballView
{
    public partial class SensorGripBaseballView : UserControl
    {
        public SensorGripBaseballView()
        {
            InitializeComponent();
        }
    }
}
