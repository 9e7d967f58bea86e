/*
 * Sends acts given by code or as objects, synchronously or as a task.
 */
using System.Threading.Tasks;

namespace BrisaVo.App.Acts.Store
{
    public interface IDispatcher
    {
        void Dispatch(string act);
        void Dispatch(IAct act);
        Task DispatchAsync(string act);
        Task DispatchAsync(IAct act);
    }
}
