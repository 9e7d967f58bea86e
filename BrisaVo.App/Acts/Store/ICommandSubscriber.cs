/*
 * Registers and removes callbacks that run for acts with a given code.
 */
namespace BrisaVo.App.Acts.Store
{
    public interface ICommandSubscriber
    {
        void SubscribeCommand(string act, System.Action<IAct> action);
        void UnSubscribeCommand(string act, System.Action<IAct> action);
    }
}
