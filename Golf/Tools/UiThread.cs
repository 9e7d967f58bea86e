/*
 * Runs actions on the WPF UI thread. An action runs inline when there is no Application or the
 * caller already has dispatcher access. Otherwise it goes through a synchronous Dispatcher.Invoke
 * that blocks until the action finishes.
 */
using System;
using System.Windows;
using Golf.Bl.Tools;

namespace Golf.Tools
{
    public class UiThread : IUiThread
    {
        private readonly Action<Action> _executeInUi;

        public UiThread()
        {
            if (Application.Current == null)
            {
                _executeInUi = act => act.Invoke();
            }
            else
            {
                _executeInUi = Application.Current.Dispatcher.Invoke;
            }
        }

        public void Execute(Action action)
        {
            if (Application.Current == null || Application.Current.Dispatcher.CheckAccess())
            {
                action.Invoke();
            }
            else
            {
                _executeInUi.Invoke(action);
            }
        }
    }
}
