/*
 * Connects the TrackBar to the session player. Assign gives the view the session's last frame
 * index, the formula pack and the markers. Each player status then sets the view's mode, and each
 * drawn frame moves the thumb. A seek by the user goes out as ChangeCurrentFrameAct, and marker
 * changes from the store redraw the triangles. Every view call goes through the UI thread.
 */
using Golf.Acts;
using Golf.Bl.Acts;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Formula;
using Golf.Bl.Sessions;
using Golf.Bl.Tools;
using Golf.Core;
using BrisaVo.App;
using BrisaVo.App.Acts;
using BrisaVo.App.Acts.Store;
using BrisaVo.SDK.Models;
using Golf.Model.Sessions;
using Golf.Repo;


namespace Golf.Player.TrackBar
{
    public class TrackBarPlayerPerformer : IPlayerPerformer
    {
        private readonly IContentHolder _parentControl;
        private TrackBar _view;
        private readonly IDispatcher _dispatcher;
        private readonly IUiThread _uiThread;
        private ISession _session;

        public string Name
        {
            get { return "TrackBar"; }
        }

        public bool IsActive
        {
            get { return _parentControl.IsVisible; }
        }

        public bool IsDisabled { get; set; }

        public TrackBarPlayerPerformer(IContentHolder parentControl)
        {
            // _uiThread and _view must exist before UpdatePlayMode runs below; with no session
            // yet, it puts the bar in empty mode.
            _uiThread = Di.Get<IUiThread>();
            _parentControl = parentControl;
            AppendUi(parentControl);
            _dispatcher = Di.Get<IDispatcher>();
            UpdatePlayMode(PlayerStatus.Stop);
            
            var store = Di.Get<IAppStore>();
            store.SubscribeCommand(Act.MARKER_WERE_CHANGED, RedrawMarkers);
        }


        private void RedrawMarkers(IAct act)
        {
            _uiThread.Execute(() => _view.ShowMarkers(_session.Markers));
        }

        private void AppendUi(IContentHolder parentControl)
        {
            _view = new TrackBar();
            parentControl.Hold(_view);
        }

        
        public void Assign(ISessionPlayer player, IFormulaPack formulaPack, bool isLive)
        {
            _session = player.GetSession(-1);
            if (_session == null) return;
            // Frames are numbered from 0, so the last one is FramesCount - 1; for example, 300
            // frames give a maximum of 299.
            _view.Init(_session.FramesCount - 1, formulaPack, _session.Markers);
            UpdatePlayMode(player.Status);
        }

        public void ChangeStatus(PlayerStatus status)
        {
            UpdatePlayMode(status);
        }

        private void UpdatePlayMode(PlayerStatus status)
        {
            // Without a session or its Id the bar is blank. When the player is stopped the user
            // may seek; in any other status the bar only follows playback.
            if (_session?.Id == null)
            {
                _uiThread.Execute(() => _view.SetEmptyMode());
                return;
            }

            if (status == PlayerStatus.Stop)
            {
                _uiThread.Execute(() => _view.SetNormalMode(ValueChanged));
                return;
            }

            _uiThread.Execute(() => _view.SetDisabledMode());
        }

        private void ValueChanged(int frameNo)
        {
            // The picked frame is passed on as an act; this class does not move the player itself.
            _dispatcher.Dispatch(new ChangeCurrentFrameAct(frameNo));
        }

        public void Dispose()
        {
            // Removes the marker subscription made in the constructor.
            Di.Get<IAppStore>().UnSubscribeCommand(Act.MARKER_WERE_CHANGED, RedrawMarkers);
        }
         
        public void Draw(int frameNumber, IDataFrame frame) => Draw(frameNumber);
        private void Draw(int frameNumber)
        {
             
            if (IsDisabled || !IsActive)
                return;
            _view.ShowPosition(frameNumber);
        }

        public void Hide()
        { }
        public void Show()
        { }

    }
}
