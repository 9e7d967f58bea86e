/*
 * Code-behind of the score view; it only loads the view's markup.
 */
using System.Windows.Controls;

namespace Golf.Player.Score
{
    public partial class ScoreView : UserControl
    {
        public ScoreView()
        {
            InitializeComponent();
        }
    }
}
