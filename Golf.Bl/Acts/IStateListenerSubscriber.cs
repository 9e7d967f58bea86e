/*
 * Lets a caller register a callback that receives AppState values.
 */
using Golf.Bl.Apps.States;
using System;

namespace Golf.Bl.Acts
{
    public interface IStateListenerSubscriber
    {
        void SubscribeStateListener(Action<AppState> executor);
    }
}
