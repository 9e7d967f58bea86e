/*
 * Store state holding a camera name, a video-enabled flag and the state id.
 */
using _Acts_ = BrisaVo.App.Acts;
namespace Golf.Bl.Acts
{
    public struct VideoState : _Acts_.Store.IState
    {
        public string CameraName { get; set; }

        public bool IsVideoEnabled { get; set; }

        public int StateId { get; set; }
    }
}
