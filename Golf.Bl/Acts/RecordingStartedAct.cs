/*
 * Struct act announcing RECORDING_STARTED together with a live flag. ToString prints the code
 * followed by isLive=True or isLive=False.
 */
using _Acts_ = BrisaVo.App.Acts;

namespace Golf.Bl.Acts
{
    public struct RecordingStartedAct : _Acts_.IAct
    {
        public string Code => Act.RECORDING_STARTED;

        public bool IsLive { get; set; }

        public RecordingStartedAct(bool isLive)
        {
            IsLive = isLive;
        }

        public override string ToString()
        {
            return $"{Code} isLive={IsLive}";
        }
    }
}
