/*
 * Runs the sessions for the app (one instance, its handlers subscribed once). Register takes the
 * session player (it may be called again) and hands it to the marker controller. A mode change
 * stops the player: live view and calibration record at once, auto records with a new auto-stop
 * performer, manual waits for START_RECORDING. A stopped recording (not live, not yet saved) is
 * counted and saved; a loaded session goes to the player; a crop cuts the frames between the crop
 * markers into the stored session or a new one. Recording and replay run as tasks that nobody
 * waits for, so the dispatching thread is free; their faults are logged.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrisaVo.App.Acts;
using BrisaVo.App.Acts.Store;
using BrisaVo.App.Logs;
using Golf.Acts;
using Golf.Bl.Acts;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Player;
using Golf.Model;
using Golf.Model.Configs;
using Golf.Model.Sessions;
using Golf.Player;
using Golf.Player.AutoStart;
using Golf.Repo.Sessions;
using Range = BrisaVo.App.Models.Range;

namespace Golf.Apps
{
    public class SessionController
    {
        private readonly SessionControllerState _state = new SessionControllerState();
        private readonly IDispatcher _dispatcher;
        private readonly ISessionRepository _repository;
        private readonly SenselCounter _senselCounter;
        private readonly MarkerController _markerController;
        private readonly ILogger _logger;
        private ISessionPlayer _player;

        public SessionController(IAppStore store, ISessionRepository repository, SenselCounter senselCounter,
            MarkerController markerController, BalanceTargetController balanceTargetController, ILogger logger)
        {
            _dispatcher = store.Dispatcher;
            _repository = repository;
            _senselCounter = senselCounter;
            _markerController = markerController;
            _logger = logger;
            balanceTargetController.Register();

            store.SubscribeCommand(Act.CHANGE_MODE, ChangeMode);
            store.SubscribeCommand(Act.START_RECORDING, act => Record());
            store.SubscribeCommand(Act.STOP_PLAYER, act => Stop(true));
            store.SubscribeCommand(Act.SESSION_WAS_LOADED, act => _player.LoadSession(((SessionWasLoadedAct)act).Session));
            store.SubscribeCommand(Act.AUTO_STOP_SIGNAL, act => Stop(((AutoStopAct)act).SaveSession, ((AutoStopAct)act).DurationInSeconds));
            store.SubscribeCommand(Act.CALIBRATION_STOP_SIGNAL,
                act => Stop(((CalibrationStopAct)act).SaveSession, ((CalibrationStopAct)act).DurationInSeconds));
            store.SubscribeCommand(Act.CROP, Crop);
        }

        public void Register(ISessionPlayer player)
        {
            _player = player;
            _markerController.Register(player);
        }

        public void SessionClosing(Action closeAction)
        {
            try
            {
                Stop(true);
            }
            finally
            {
                closeAction();
            }
        }

        private void ChangeMode(IAct act)
        {
            _state.Mode = ((ChangeModeAct)act).Mode;
            _player.Stop();
            // An auto-stop performer fires once, and only in auto mode.
            _player.RemovePainter(Painter.AUTO_STOP);
            switch (_state.Mode)
            {
                case AppMode.Live:
                    Record(isLive: true);
                    break;
                case AppMode.Auto:
                    _player.AddPainter(new AutoStopPlayerPerformer(_dispatcher));
                    Record();
                    break;
                case AppMode.Calibration:
                    Record(isCalibration: true);
                    break;
            }
        }

        /// <summary>Without a board the player prepares nothing and nothing starts.</summary>
        private void Record(bool isLive = false, bool isCalibration = false)
        {
            var starter = _player.PrepareToRecord(isLive, isCalibration);
            if (starter != null)
                LogFault(starter.StartRecording());
        }

        private void LogFault(Task task) =>
            task.ContinueWith(t => _logger.Error(t.Exception), TaskContinuationOptions.OnlyOnFaulted);

        private void Stop(bool save, int durationInSeconds = -1)
        {
            _player.Stop();
            if (save)
                Save(_player.GetSession(durationInSeconds));
        }

        /// <summary>Only a finished recording is saved: live view and stored sessions are not.</summary>
        private void Save(ISession session)
        {
            if (session == null || session.IsLive || session.IsSaved)
                return;

            _senselCounter.Update(session);
            if (session.IsCalibration)
                _repository.SaveCalibrationSession(session, GolfConfig.App.CurrentStudentId);
            else
                _repository.Save(session, GolfConfig.App.CurrentStudentId);
        }

        /// <summary>
        /// The frames from the start crop marker to the finish one (the first and last frames where
        /// one is missing) with the markers between them. A crop replaces the stored session (same
        /// id), a copy is saved as a new one; the stored video stays with the stored session.
        /// </summary>
        private void Crop(IAct act)
        {
            var session = _player.GetSession();
            var start = session.Markers.FirstOrDefault(m => m.Label.IsCrop && m.Label.Name == MarkerLabel.StartCrop)?.FrameNo ?? 0;
            var finish = session.Markers.FirstOrDefault(m => m.Label.IsCrop && m.Label.Name == MarkerLabel.FinishCrop)?.FrameNo
                         ?? session.FramesCount - 1;
            var shift = (session.GetFrameInfo(start).TimeStamp - session.GetFrameInfo(0).TimeStamp).TotalSeconds;

            var cut = new Session((session.DataRaw ?? session.Data).Copy(new Range(start, finish)))
            {
                Id = ((CropAct)act).IsCropMode ? session.Id : null,
                BothMax = session.BothMax,
                LeadMax = session.LeadMax,
                PowerMax = session.PowerMax,
                UseCalibrationForPutter = session.UseCalibrationForPutter,
                Markers = session.Markers.Where(m => !m.Label.IsCrop && m.FrameNo >= start && m.FrameNo <= finish)
                    .Select(m => new Marker(m.Id) { Label = m.Label, FrameNo = m.FrameNo - start, Time = m.Time, TimeInSeconds = m.TimeInSeconds - shift })
                    .ToList()
            };

            _repository.Save(cut, GolfConfig.App.CurrentStudentId);
            _dispatcher.Dispatch(new SessionWasCropped(cut));
        }
    }
}
