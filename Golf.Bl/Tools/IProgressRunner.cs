/*
 * Runs an action under a caption. Setup supplies the IProgressBarView to show.
 */
using System;

namespace Golf.Bl.Tools
{
    public interface IProgressRunner
    {
        void Run(Action action, string caption);
        void Setup(IProgressBarView view);
    }
}
