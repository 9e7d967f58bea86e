/*
 * Receives a batch of acts to process; dispatchers send one-element lists.
 */
using System.Collections.Generic;

namespace BrisaVo.App.Acts.Store
{
    public interface IActConsumer
    {
        void Consume(IList<IAct> acts);
    }
}
