/*
 * Immutable struct act carrying an ISession under SESSION_WAS_LOADED. ToString uses ?., so a null
 * session prints an empty frame count instead of throwing.
 */
using Golf.Model.Sessions;
using _Acts_ = BrisaVo.App.Acts;

namespace Golf.Bl.Acts
{
    public struct SessionWasLoadedAct : _Acts_.IAct
    {
        public ISession Session { get; }

        public string Code => Act.SESSION_WAS_LOADED;

        public SessionWasLoadedAct(ISession session)
        {
            Session = session;
        }

        public override string ToString()
        {
            return $"{Code} framesCount={Session?.FramesCount}";
        }
    }
}
