/*
 * View contract for showing a progress bar with a caption and hiding it again.
 */
namespace Golf.Bl.Tools
{
    public interface IProgressBarView
    {
        void Show(string caption);
        void Hide();

    }
}
