/*
 * Abstraction for running an action on the user interface thread.
 */
using System;

namespace Golf.Bl.Tools
{
    public interface IUiThread
    {
        void Execute(Action action);
    }
}
