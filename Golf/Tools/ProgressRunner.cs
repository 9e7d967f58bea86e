/*
 * Runs an action in the background while the progress view (set up by the shell) shows its
 * caption; the view is hidden when the action ends, and an error is shown as a message.
 */
using System;
using System.Threading.Tasks;
using Golf.Bl.Tools;
using Golf.Tools.MessageDialogView;

namespace Golf.Tools
{
    public class ProgressRunner : IProgressRunner
    {
        private readonly IUiThread _uiThread;
        private readonly IMessageDialog _messageDialog;
        private IProgressBarView _view;

        public ProgressRunner(IUiThread uiThread, IMessageDialog messageDialog)
        {
            _uiThread = uiThread;
            _messageDialog = messageDialog;
        }

        public void Setup(IProgressBarView view)
        {
            _view = view;
        }

        public void Run(Action action, string caption)
        {
            Task.Run(() =>
            {
                _uiThread.Execute(() => _view?.Show(caption));
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    _messageDialog.Error(e);
                }
                finally
                {
                    _uiThread.Execute(() => _view?.Hide());
                }
            });
        }
    }
}
