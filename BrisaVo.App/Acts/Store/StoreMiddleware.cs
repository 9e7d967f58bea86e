/*
 * Defines state with a settable integer id, and middleware that receives a list of acts along with
 * the state.
 */
using System.Collections.Generic;

namespace BrisaVo.App.Acts.Store
{
    public interface IState { int StateId { get; set; } }

    public interface IStoreMiddleware<TState>
    {
        void Execute(IList<IAct> acts, TState state);
    }
}
