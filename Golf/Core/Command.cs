/*
 * A command for bindings: it runs an action, or dispatches an act (given as object or by code)
 * through the store's dispatcher. It can always execute.
 */
using System;
using System.Windows.Input;
using BrisaVo.App;
using BrisaVo.App.Acts;
using BrisaVo.App.Acts.Store;

namespace Golf.Core
{
    public class Command : ICommand
    {
        private readonly Action<object> _execute;

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public Command(Action execute) : this(_ => execute())
        {
        }

        public Command(Action<object> execute)
        {
            _execute = execute;
        }

        public Command(IAct act) : this(_ => Di.Get<IDispatcher>().Dispatch(act))
        {
        }

        public Command(string actCode) : this(_ => Di.Get<IDispatcher>().Dispatch(actCode))
        {
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
