/*
 * Places, relabels and moves markers on the session of the registered player in response to store
 * commands. It saves the marker list when that list changes while the player is not recording.
 * Register must run before any command arrives, because every handler reads _player and most read
 * _labels. Key and button commands resolve a label and pass through the two AddMarker overloads.
 * These add a new marker through SaveMarkerToSession or move an existing crop marker while keeping
 * Start before Finish. Impact, click and top markers are added only in developer mode and are
 * appended without a change dispatch. The last mode from CHANGE_MODE is cached in _appMode.
 */
using System.Linq;
using Golf.Acts;
using Golf.Bl.Acts;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Sessions;
using Golf.Controls;
using Golf.Model;
using Golf.Model.Configs;
using Golf.Model.Sessions;
using Golf.Player;
using Golf.Repo.Markers;
using Golf.Repo.Sessions;
using JetBrains.Annotations;
using BrisaVo.App;
using BrisaVo.App.Acts;
using BrisaVo.App.Acts.Store;
using BrisaVo.App.Tools;

namespace Golf.Apps
{

    public class MarkerController
    {
        private readonly IMarkerLabelRepository _repository;
        [NotNull] private readonly IDispatcher _dispatcher;
        private ISessionPlayer _player;
        /// <summary>
        /// Loaded once in Register, so later changes in the repository are not seen until Register
        /// runs again.
        /// </summary>
        private System.Collections.Generic.IList<MarkerLabel> _labels;

        [NotNull] private readonly ISessionRepository _sessionRepository;

        /// <summary>
        /// Holds the enum's default value until the first CHANGE_MODE act arrives.
        /// </summary>
        private AppMode _appMode;
        /// <summary>
        /// Crop markers with these two names bound a range, and CanMoveCropMarker keeps Start
        /// before Finish.
        /// </summary>
        private const string START_MARKER_NAME = "Start";
        private const string FINISH_MARKER_NAME = "Finish";

        public MarkerController(IMarkerLabelRepository repository, IDispatcher dispatcher)
        {
            _repository = repository;
            _dispatcher = dispatcher;
            _sessionRepository = Di.Get<ISessionRepository>();
            var store = Di.Get<IAppStore>();
            store.SubscribeCommand(Act.ADD_NEXT_MARKER, AddNextMarker);
            store.SubscribeCommand(Act.ADD_IMPACT_MARKER, AddImpactMarker);
            store.SubscribeCommand(Act.ADD_CLICK_MARKER, AddClickMarker);
            store.SubscribeCommand(Act.ADD_TOP_MARKER, AddTopMarker);
            store.SubscribeCommand(Act.MARKER_KEY_PRESSED, MarkerKeyPressed);
            store.SubscribeCommand(Act.ADD_CROP_MARKER, AddCropMarker);
            store.SubscribeCommand(Act.MARKER_WERE_CHANGED, MarkersWereChanged);
            store.SubscribeCommand(Act.CHANGE_MODE, ChangeMode);
        }

        public void Register(ISessionPlayer player)
        {
            _player = player;
            _labels = _repository.Get();
        }

        private void AddCropMarker(IAct act)
        {
            // Crop markers are placed only while the player is stopped, at the frame currently
            // shown.
            if (_player.Status != PlayerStatus.Stopped)
                return;
            var actCommand = (AddCropMarkerCommand)act;
            AddMarker(new MarkerLabel { Name = actCommand.Name, Color = AppColor.CropMarker, IsCrop = true }, _player.CurrentFrameNo);
        }

        #region Play via Button or Space
        private void AddNextMarker(IAct act)
        {
            // Uses the label with the smallest ShortCut; First throws if the label list is empty.
            if (_player.Status == PlayerStatus.Stopped || _appMode == AppMode.Compare)
                return;

            var currentMarkerLabel = _labels.OrderBy(x => x.ShortCut).First();
            var command = (AddNextMarkerCommand)act;
            AddMarker(currentMarkerLabel, command.Now);
        }
        #endregion

        #region Markers by Key Press
        private void MarkerKeyPressed(IAct act)
        {
            // A key press is ignored in compare mode or while the session's current frame is 0.
            if (_appMode == AppMode.Compare || _player.GetSession().CurrentFrameNo == 0)
                return;
            var markerKeyPressedCommand = (MarkerKeyPressedAct)act;

            // A label matches by its ShortCut or by an Id equal to the key number as text. For
            // example, key 3 matches ShortCut 3 or Id "3", and the first match in list order wins.
            var markerLabel = _labels.FirstOrDefault(x => x.ShortCut == markerKeyPressedCommand.No
                                                           || x.Id == markerKeyPressedCommand.No.ToString());

            if (markerLabel == null)
                return;

            // With a marker selected, the key relabels that marker instead of adding one. First
            // throws if the selected id is not in the session's markers. The whole list is then
            // dispatched so that MarkersWereChanged can save it.
            if (GolfConfig.App.SelectedMarkerId != null)
            {
                var markers = _player.GetSession().Markers;
                markers.First(m => m.Id == GolfConfig.App.SelectedMarkerId).Label = markerLabel;
                _dispatcher.Dispatch(new MarkersWereChangedAct(markers));
            }
            else
            {
                AddMarker(markerLabel, markerKeyPressedCommand.Now);
            }

        }
        private void AddImpactMarker(IAct act)
        {
            var session = _player.GetSession();
            var addImpactMarkerAct = (AddImpactMarkerAct)act;
            int noFrame = addImpactMarkerAct.NoFrame;
            // The session is read before this check, but nothing is added outside developer mode
            // or for frame 0.
            if (_appMode != AppMode.Developer || noFrame == 0)
                return;

            // The label is found by the fixed name "Impact"; if it is missing, no marker is added.
            var label = _labels.FirstOrDefault(x => x.Name == "Impact");
            if (label == null)
                return;

            // TimeInSeconds is the offset from frame 0. For example, timestamps of 10:00:02.5 on
            // this frame and 10:00:00 on frame 0 give 2.5.
            var time = session.GetFrameInfo(noFrame).TimeStamp;
            var timeInSeconds = time.Subtract(session.GetFrameInfo(0).TimeStamp).TotalSeconds;
            var marker = new Model.Marker(IdGenerator.NextId())
            {
                FrameNo = noFrame,
                Time = time,
                TimeInSeconds = timeInSeconds,
                Label = label
            };

            // Appended directly, without the MarkersWereChangedAct that SaveMarkerToSession
            // dispatches, so this call neither saves nor redraws.
            session.Markers.Add(marker);
        }

        private void AddClickMarker(IAct act)
        {
            var session = _player.GetSession();
            var addClickMarkerAct = (AddClickMarkerAct)act;
            int noFrame = addClickMarkerAct.NoFrame;
            if (_appMode != AppMode.Developer || noFrame == 0)
                return;

            // Same flow as the impact marker, using the label named "Click".
            var label = _labels.FirstOrDefault(x => x.Name == "Click");
            if (label == null)
                return;

            var time = session.GetFrameInfo(noFrame).TimeStamp;
            var timeInSeconds = time.Subtract(session.GetFrameInfo(0).TimeStamp).TotalSeconds;
            var marker = new Model.Marker(IdGenerator.NextId())
            {
                FrameNo = noFrame,
                Time = time,
                TimeInSeconds = timeInSeconds,
                Label = label
            };

            session.Markers.Add(marker);
        }

        private void AddTopMarker(IAct act)
        {
            var session = _player.GetSession();
            var addTopMarkerAct = (AddTopMarkerAct)act;
            int noFrame = addTopMarkerAct.NoFrame;
            if (_appMode != AppMode.Developer || noFrame == 0)
                return;

            // Same flow again, using the label named "Top".
            var label = _labels.FirstOrDefault(x => x.Name == "Top");
            if (label == null)
                return;

            var time = session.GetFrameInfo(noFrame).TimeStamp;
            var timeInSeconds = time.Subtract(session.GetFrameInfo(0).TimeStamp).TotalSeconds;
            var marker = new Model.Marker(IdGenerator.NextId())
            {
                FrameNo = noFrame,
                Time = time,
                TimeInSeconds = timeInSeconds,
                Label = label
            };

            session.Markers.Add(marker);
        }

        #endregion

        /// <summary>
        /// Adds by frame number and does nothing if any marker already sits on frameNo. If a crop
        /// marker with the same label name exists, it is moved rather than duplicated, as long as
        /// CanMoveCropMarker allows it; otherwise a new marker is saved.
        /// </summary>
        private void AddMarker(MarkerLabel label, int frameNo)
        {
            var session = _player.GetSession();

            if (session.Markers.Any(m => m.FrameNo == frameNo))
                return;

            // Only crop markers match here, so a non-crop label always takes the new-marker path.
            var marker = session.Markers.FirstOrDefault(x => x.Label.Name == label.Name && x.Label.IsCrop);
            if (marker == null)
            {
                var time = session.GetFrameInfo(frameNo).TimeStamp;
                var timeInSeconds = time.Subtract(session.GetFrameInfo(0).TimeStamp).TotalSeconds;
                SaveMarkerToSession(session, label, frameNo, time, timeInSeconds);
            }
            else
            {
                if (CanMoveCropMarker(session.Markers, marker, frameNo))
                {
                    marker.FrameNo = frameNo;
                    // After a move only REDRAW is dispatched, so the new position does not pass
                    // through MarkersWereChanged and is not saved by this call.
                    marker.TimeInSeconds = session.GetFrameInfo(frameNo).TimeStamp.Subtract(session.GetFrameInfo(0).TimeStamp).TotalSeconds;
                    _dispatcher.Dispatch(Act.REDRAW);
                }
            }
        }

        /// <summary>
        /// The time of a key press places a marker in a recording only; a session shown (a replay
        /// has its own time) is marked at the frame it shows.
        /// </summary>
        private void AddMarker(MarkerLabel label, System.DateTime time)
        {
            // When the player is not recording, the passed timestamp is ignored and the frame
            // shown is marked instead.
            if (_player.Status != PlayerStatus.Recording)
            {
                AddMarker(label, _player.CurrentFrameNo);
                return;
            }

            var session = _player.GetSession();
            // Converts the press time to seconds since frame 0 and looks up the frame for that
            // offset. For example, a press 1.2 s after the first frame gives 1.2. This path skips
            // the same-frame check of the frame-based overload.
            var sessionTimeSeconds = (time - session.GetFrame(0).TimeStamp).TotalSeconds;
            var frameNo = session.FindFrameNoByTime(sessionTimeSeconds);
            SaveMarkerToSession(session, label, frameNo, time, sessionTimeSeconds);
        }

        /// <summary>
        /// Each new marker gets a fresh id from IdGenerator. The full marker list is then
        /// dispatched, and a crop label also raises CROP_MARKER_ADDED.
        /// </summary>
        private void SaveMarkerToSession(ISession session, MarkerLabel label, int frameNo, System.DateTime time, double timeInSeconds)
        {
            var marker = new Model.Marker(IdGenerator.NextId())
            {
                FrameNo = frameNo,
                Time = time,
                TimeInSeconds = timeInSeconds,
                Label = label
            };

            session.Markers.Add(marker);
            _dispatcher.Dispatch(new MarkersWereChangedAct(session.Markers));

            if (label.IsCrop)
            {
                _dispatcher.Dispatch(Act.CROP_MARKER_ADDED);
            }
        }

        /// <summary>
        /// Replaces the session's markers with the list carried by the act and saves the session
        /// under the current student id. REDRAW is dispatched in every player status.
        /// </summary>
        private void MarkersWereChanged(IAct act)
        {
            // A recording is saved with its markers once it stops.
            if (_player.Status != PlayerStatus.Recording)
            {
                var markersWereChangedAct = (MarkersWereChangedAct)act;
                var session = _player.GetSession();
                session.Markers = markersWereChangedAct.Markers;
                _sessionRepository.Save(session, GolfConfig.App.CurrentStudentId);
            }


            _dispatcher.Dispatch(Act.REDRAW);
        }

        private void ChangeMode(IAct act)
        {
            var changeModeAct = (ChangeModeAct)act;
            _appMode = changeModeAct.Mode;
        }

        /// <summary>
        /// Returns true when the other end is absent. For example, with Finish at frame 200, Start
        /// may move to 199 but not to 200. Labels other than Start and Finish always return false,
        /// so they are never moved.
        /// </summary>
        private bool CanMoveCropMarker(System.Collections.Generic.IEnumerable<Model.Marker> markers, [NotNull] Model.Marker marker, int newFrame)
        {
            var name = marker.Label.Name;
            if (name == START_MARKER_NAME)
            {
                var end = markers.FirstOrDefault(x => x.Label.Name == FINISH_MARKER_NAME && x.Label.IsCrop);
                return end != null ? newFrame < end.FrameNo : true;
            }
            else if (name == FINISH_MARKER_NAME)
            {
                var start = markers.FirstOrDefault(x => x.Label.Name == START_MARKER_NAME && x.Label.IsCrop);
                return start != null ? newFrame > start.FrameNo : true;
            }

            return false;
        }

    }

}
