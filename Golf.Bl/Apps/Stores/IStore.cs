/*
 * Store contract exposing the dispatcher, a GetState snapshot and middleware subscription. As an
 * IActConsumer, it also consumes acts.
 */
using _Acts_ = BrisaVo.App.Acts;

namespace Golf.Bl.Apps.Stores
{
    public interface IStore<TState> : _Acts_.Store.IActConsumer
        where TState : _Acts_.Store.IState
    {
        _Acts_.Store.IDispatcher Dispatcher { get; }
        TState GetState();
        void Subscribe(_Acts_.Store.IStoreMiddleware<TState> middleware);
    }
}
