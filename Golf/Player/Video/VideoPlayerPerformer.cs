/*
 * Shows video in a hosted surface, either live from the camera or from the session's recorded file
 * kept in step with the data frames. UpdateMode picks a mode from the app mode, the session's
 * video path and the player status. ResetVideoSettings then starts the camera, or stops it and
 * opens the file, so the mode must be set first. Assign stores the session's timing values before
 * that, because OpenVideo passes them to the player. A VIDEO_SETTINGS_CHANGED command reruns
 * ResetVideoSettings with the current mode.
 */
using Golf.Acts;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Sessions;
using Golf.Bl.Tools;
using Golf.ChildViews;
using Golf.Core;
using BrisaVo.App;
using BrisaVo.App.Acts;
using BrisaVo.App.Acts.Store;
using BrisaVo.App.Extensions;
using BrisaVo.App.Logs;
using BrisaVo.SDK.Models;
using System;
using System.Threading.Tasks;
using Golf.Repo;
using Golf.VideoSdk;
using Golf.VideoSdk.Playback;


namespace Golf.Player.Video
{
    public class VideoPlayerPerformer : IPlayerPerformer
    {
        private readonly ICamera _camera;
        private VideoSurface _surface;
        private readonly IChildView _parentControl;
        private enum Mode
        {
            None,
            Capture,
            Playback,
            ShowByFrameNo
        }
        private readonly IAppStore _store;
        private readonly IVideoPlayer _videoPlayer;
        private readonly IUiThread _uiThread;
        private readonly IViewNavigator _viewNavigator;
        private Mode _mode;
        private string _pathToVideo;

        /// <summary>
        /// Timing values from the session, handed to the player with the file in OpenVideo.
        /// </summary>
        private DateTime _sessionStartTime;
        private double _shiftVideoTime;
        private int _userShiftVideoTime;

        private string _currentPathToVideo;

        public VideoPlayerPerformer(IChildView parent)
        {
            _parentControl = parent;
            AppendVideoPanel(parent);

            _camera = Di.Get<ICamera>();

            _uiThread = Di.Get<IUiThread>();

            _viewNavigator = Di.Get<IViewNavigator>();
            _videoPlayer = Di.Get<IVideoPlayer>();

            _store = Di.Get<IAppStore>();
            _store.SubscribeCommand("VIDEO_SETTINGS_CHANGED", ResetVideoSettings);
        }

        public string Name
        {
            get { return "Video"; }
        }

        public bool IsActive
        {
            get { return _parentControl.IsVisible; }
        }

        public bool IsDisabled { get; set; }

        public void Assign(ISessionPlayer player, Bl.Formula.IFormulaPack formulaPack, bool isLive)
        {
            var session = player.GetSession(-1);
            if (session == null) return;

            // A session with no frames gets DateTime.MinValue as its start.
            _sessionStartTime = session.FramesCount > 0 ? session.GetFrameInfo(0).TimeStamp : DateTime.MinValue;
            _pathToVideo = session.PathToVideo;
            _shiftVideoTime = session.ShiftVideoTime;
            _userShiftVideoTime = session.UserShiftVideoTime;
            
            UpdateMode(player.Status);

            ResetVideoSettings();
        }

        public void ChangeStatus(PlayerStatus status)
        {
            UpdateMode(status);
        }

        private void UpdateMode(PlayerStatus playerStatus)
        {
            // Any app mode other than Commom means live capture, whatever the session holds.
            // Otherwise, no video path means nothing to show; a stopped player shows single
            // frames, and any other status plays back.
            if (_store.GetState().Mode != Apps.AppMode.Commom)
            {
                _mode = Mode.Capture;
                return;
            }
            if (_pathToVideo.IsEmpty())
            { 
                _mode = Mode.None;
                return;
            } 
            _mode = playerStatus == PlayerStatus.Stop ? Mode.ShowByFrameNo : Mode.Playback;
        }
        private void ResetVideoSettings(IAct act = null)
        {
            var appState = _store.GetState();
            // Capture starts the camera with the name from app state. Every other mode, None
            // included, disconnects the camera and opens the stored path.
            if (_mode == Mode.Capture)
            {
                StartCamera(appState.Video.CameraName);
            }
            else
            {
                StopCamera();
                OpenVideo(_pathToVideo);
            } 
        }

        public void Draw(int frameNumber, IDataFrame frame)
        {
            // Capture and None draw nothing here; the picture is looked up by the data frame's
            // timestamp, not its number.
            if(_mode != Mode.Playback && _mode != Mode.ShowByFrameNo )
                return;
            _videoPlayer.ShowFrame(frame.TimeStamp); 
        }

        public void Hide() {}
        public void Show() {}

        private void OpenVideo(string pathToVideo)
        {
            try
            {
                // If opening throws, the error is logged; the path is not recorded as current and
                // no refreshes are scheduled.
                _uiThread.Execute(() => _videoPlayer.Open(_surface, pathToVideo, _sessionStartTime, _shiftVideoTime, _userShiftVideoTime));
                _currentPathToVideo = pathToVideo;
                RefreshScreenAfterOpeningVideo();
            }
            catch (Exception ex)
            {
                Di.Get<ILogger>().Error(ex, $"Open video {pathToVideo}.");
            }
        }

        private void RefreshScreenAfterOpeningVideo()
        {
            // Asks for redraws of the main view one, two and three seconds after opening; the
            // delays don't block this method.
            Task.Delay(1000).ContinueWith(t => _viewNavigator.RefreshMainView());
            Task.Delay(2000).ContinueWith(t => _viewNavigator.RefreshMainView());
            Task.Delay(3000).ContinueWith(t => _viewNavigator.RefreshMainView());
        }

        public void Dispose()
        {
            _camera?.Dispose();
        }
     
        private void StopCamera() => _camera.Disconnect();

        private void StartCamera(string cameraName)
        {
            // A hidden panel does not start capture.
            if (IsActive == false)
                return;

            _uiThread.Execute(() =>
            {
                _camera.StartCapture(_surface, cameraName);
            }); 
        }

        /// <summary>
        /// The surface is created and placed in the parent before any camera or player call
        /// receives it.
        /// </summary>
        private void AppendVideoPanel(IContentHolder parentControl)
        {
            _surface = new VideoSurface();
            parentControl.Hold(_surface);
        }
    }
}
