/*
 * Spins without pausing until the task reaches a final state, then disposes it; a null task is
 * ignored.
 */
using System.Threading.Tasks;

namespace Golf.Bl.Extensions
{
    public static class TaskExtension
    {
        private const int MAX_KILLING_DELAY = 2000;
        private const int KILLING_DELAY = 200;
        public static void Kill(this Task task)
        {
            if (task == null) return;
            while (!task.IsCompleted && !task.IsCanceled && !task.IsFaulted)
            {
            }
            task.Dispose();
        }
    }
}
