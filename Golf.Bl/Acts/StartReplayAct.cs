/*
 * Struct act for START_REPLAY that holds a direction flag and a loop flag. The loop argument
 * defaults to false when omitted.
 */
using _Acts_ = BrisaVo.App.Acts;

namespace Golf.Bl.Acts
{
    public struct StartReplayAct : _Acts_.IAct
    {
        public string Code => Act.START_REPLAY;

        public bool IsForward { get; set; }
        /// <summary>
        /// Set from the constructor's isReplayLoop argument. ToString prints only the direction,
        /// not this flag.
        /// </summary>
        public bool IsInfinity { get; set; }

        public StartReplayAct(bool isReplayForward, bool isReplayLoop = false)
        {
            IsForward = isReplayForward;
            IsInfinity = isReplayLoop;
        }

        public override string ToString()
        {
            return $"{Code} forward={IsForward}";
        }
    }
}
