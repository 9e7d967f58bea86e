/*
 * Declares a store that consumes acts, exposes its current state and registers middleware.
 */
namespace BrisaVo.App.Acts.Store
{
    public interface IStore<TState> : IActConsumer where TState : IState
    {
        IDispatcher Dispatcher { get; }
        TState GetState();
        void Subscribe(IStoreMiddleware<TState> middleware);
    }

}
