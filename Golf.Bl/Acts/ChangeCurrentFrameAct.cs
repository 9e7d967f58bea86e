/*
 * Immutable struct act pairing CHANGED_CURRENT_FRAME with a frame number. The number is stored
 * unchecked, so any int, including a negative one, is accepted.
 */
using _Acts_ = BrisaVo.App.Acts;
namespace Golf.Bl.Acts
{
    public struct ChangeCurrentFrameAct : _Acts_.IAct
    {
        public int FrameNo { get; }
        public string Code => Act.CHANGED_CURRENT_FRAME;

        public ChangeCurrentFrameAct(int frameNo)
        {
            FrameNo = frameNo;
        }

        public override string ToString()
        {
            return $"{Code} frameNo={FrameNo}";
        }
    }
}
