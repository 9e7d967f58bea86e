/*
 * Derives new state from old state and an applicable act.
 */
namespace BrisaVo.App.Acts.Store
{
    public interface IReducer<T> where T: IState
    {
        T GetInitial();
        T Reduce(T old, IAct act);
        bool IsApplicable(IAct act);
    }
}
