/*
 * Aggregate store state. The session and video sub-states are structs, so reading them through a
 * property returns a copy. To change a nested field, assign a modified copy of the whole sub-state
 * back to the property.
 */
using Golf.Bl.Acts;
using Golf.Apps;

using _Acts_ = BrisaVo.App.Acts;

namespace Golf.Bl.Apps.States
{
    public struct AppState : _Acts_.Store.IState
    {
        public int StateId { get; set; }

        //------------------------------------
        //  Properties from other States
        //------------------------------------

        public SessionState Session { get; set; }
        

        //--------------------
        //  Local Properties
        //--------------------

        public VideoState Video { get; set; }

        public bool IsRecording { get; set; }

        public bool IsReplaying { get; set; }

        /// <summary>
        /// Computed on each read, not stored. For example, IsRecording=false with IsReplaying=true
        /// gives false, and it is true only when both are false.
        /// </summary>
        public bool IsPlayerIdle => !IsRecording && !IsReplaying;

        public bool IsDeviceConnected { get; set; }

        public bool IsLiveRecording { get; set; }

        public StartRecordingMode StartRecordingMode { get; set; }

        public AppMode Mode { get; set; }

        public Model.Student Student { get; set; }

        public int ReplaySpeed { get; set; }
        public bool IsCroppingToolVisible { get; set; }

        public CalibrationState CalibrationState { get; set; }
    }
}
