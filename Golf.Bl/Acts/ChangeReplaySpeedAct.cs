/*
 * Struct act carrying an integer replay speed under REPLAY_SPEED_CHANGED. Without a ToString
 * override, it prints as its type name.
 */
using _Acts_ = BrisaVo.App.Acts;

namespace Golf.Bl.Acts
{
    public struct ChangeReplaySpeedAct : _Acts_.IAct
    {
        public string Code => Act.REPLAY_SPEED_CHANGED;
        public int ReplaySpeed { get; set; }

        public ChangeReplaySpeedAct(int replaySpeed)
        {
            ReplaySpeed = replaySpeed;
        }
    }
}
