/*
 * Delivers each act to a single consumer as a one-element list, either on the calling thread or on
 * the thread pool. String acts are wrapped in an AmorphAct first.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrisaVo.App.Acts.Store
{
    public class SingleActDispatcher: IDispatcher
    {
        private readonly IActConsumer _actConsumer;

        public SingleActDispatcher(IActConsumer actConsumer)
        {
            _actConsumer = actConsumer;
        }

        public void Dispatch(string act)
        {
            DispatchImpl(new AmorphAct(act));
        }

        public void Dispatch(IAct act)
        {
            DispatchImpl(act);
        }

        public Task DispatchAsync(string act)
        {
            return DispatchAsync(new AmorphAct(act));
        }

        public Task DispatchAsync(IAct act)
        {
            // Task.Run moves the consumer call to a pool thread, and its exceptions surface
            // through the returned task.
            return Task.Run(() => DispatchImpl(act));
        }

        private void DispatchImpl(IAct act)
        {
            _actConsumer.Consume(new List<IAct>
            {
                act
            });
        }
    }
}
