using Golf.Bl.Acts;
using Golf.Bl.Apps.States;
using _Acts_ = BrisaVo.App.Acts;

namespace Golf.Bl.Apps.Stores
{
    /// <summary>
    /// The program's store: its state, the acts it is sent, and who hears of acts and of new states.
    /// </summary>
    public interface IAppStore : IStore<AppState>, _Acts_.Store.ICommandSubscriber, IStateListenerSubscriber
    {
    }
}
