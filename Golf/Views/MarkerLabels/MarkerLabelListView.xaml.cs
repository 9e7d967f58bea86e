/*
 * Code-behind for the marker label list control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Golf.Views.MarkerLabels
{
    public partial class MarkerLabelListView : UserControl
    {
        public MarkerLabelListView()
        {
            InitializeComponent();
        }
    }
}
