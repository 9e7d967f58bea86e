/*
 * Plays, replays and records sensor sessions by turning store commands into frame changes and
 * passing each chosen frame to a list of named painters. Loading or preparing a session first
 * resets the board flip, then fixes or builds its calibration masks and reassigns every painter to
 * the formula pack. It then reapplies the saved flip by dispatching the flip acts again. While the
 * status is Playing or Recording, one background loop redraws the current frame whenever it moves,
 * and during recording it follows the newest frame. Stop halts recorder and playback and returns
 * the status to Stopped, which ends that loop. _session, Status, _disableDrawing and the painter
 * list are shared by store handlers, the UI thread and that loop, while _sync guards only the draw
 * task field and the last check before a recorder starts.
 */
using Golf.Apps;
using Golf.Bl.Acts;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Devices;
using Golf.Bl.Formula;
using Golf.Bl.Sessions;
using Golf.Bl.Sessions.Recording;
using Golf.Bl.Tools;
using Golf.Controls;
using Golf.DynamicMask;
using Golf.Extensions;
using Golf.Model;
using Golf.Model.Configs;
using Golf.Model.Exceptions;
using Golf.Model.Sessions;
using Golf.Repo;
using Golf.Repo.Markers;
using Golf.Repo.Sessions;
using BrisaVo.App;
using BrisaVo.App.Acts;
using BrisaVo.App.Acts.Store;
using BrisaVo.App.Devices;
using BrisaVo.App.Logs;
using BrisaVo.App.Masks;
using BrisaVo.App.Sessions;
using BrisaVo.App.Settings;
using BrisaVo.App.Tools;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices.DataPcb;
using BrisaVo.SDK.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Golf.Acts;

namespace Golf.Player
{
    /// <summary>
    /// The constructor subscribes the player to the store, so one instance reacts to the listed
    /// commands for as long as it lives.
    /// </summary>
    public class SessionPlayer : ISessionPlayer, IDisposable
    {
        /// <summary>
        /// Fallback maxima that MakeDynaMaskFromCalibrationSession writes into a new session when
        /// no usable calibration session is found; all three have the same value.
        /// </summary>
        private const int BOTH_MAX = 100000;
        private const int LEAD_MAX = 100000;
        private const int POWER_MAX = 100000;

        private readonly IDispatcher _dispatcher;

        /// <summary>
        /// In practice painters are keyed by Name: AddPainter ignores a painter whose name is
        /// already listed, and GetPainter and RemovePainter act on the first match.
        /// </summary>
        private List<IPlayerPerformer> _paintersList = new List<IPlayerPerformer>();

        /// <summary>
        /// Non-null while a DrawInTask loop runs. StartDrawTask reads and sets it under _sync, and
        /// the loop clears it under _sync when it ends, so StartDrawTask never starts a second loop
        /// beside a running one.
        /// </summary>
        private Task _drawTask;
        /// <summary>
        /// Null until LoadSession, PrepareToRecord or Clear sets it; while it is null,
        /// CurrentFrameNo reads -1.
        /// </summary>
        private ISession _session;
        // Guards the draw task's start and end, and a recording's last check before its recorder starts.
        private readonly object _sync = new object();

        private readonly ISessionRecorder _sessionRecorder;

        private readonly SessionPlayback _sessionPlayback;
        private readonly SessionFactory _sessionFactory;
        private readonly SessionStoreRebuilder _sessionStoreRebuilder;
        /// <summary>
        /// When true, DrawFrame, ReDraw and the draw loop skip drawing. It is set while painters
        /// are reassigned and while Clear swaps the session.
        /// </summary>
        private bool _disableDrawing;
        private readonly IFormulaPack _formulaPack;
        private readonly GolfSessionMask _golfSessionMask;
        private readonly ILogger _logger;
        private readonly IUiThread _uiThread;

        public SessionPlayer(IDispatcher dispatcher, IUiThread uiThread, ISessionRecorder sessionRecorder,
            SessionPlayback sessionPlayback, SessionFactory sessionFactory, SessionStoreRebuilder sessionStoreRebuilder,
            IAppStore store, GolfSessionMask golfSessionMask, ILogger logger)
        {
            _dispatcher = dispatcher;
            _uiThread = uiThread;
            _sessionRecorder = sessionRecorder;
            _sessionPlayback = sessionPlayback;
            _sessionStoreRebuilder = sessionStoreRebuilder;
            _sessionFactory = sessionFactory;
            _golfSessionMask = golfSessionMask;
            _logger = logger;

            var appCurrent = Di.Get<IAppCurrent>();
            // The formula pack is built once per player for the current app type. ReassignPainters
            // then initialises it again for each session.
            _formulaPack = new DynamicFormulaPack(appCurrent.Type);

            // Each command name is bound to one handler here, and that handler runs whenever the
            // store dispatches the command.
            ICommandSubscriber subscriber = store;
            subscriber.SubscribeCommand("SETTINGS_PACK_CHANGED", Refresh);
            subscriber.SubscribeCommand("STUDENT_SELECTED", StudentSelected);
            subscriber.SubscribeCommand(Act.DRAW_PREV, DrawPrevHandler);
            subscriber.SubscribeCommand(Act.DRAW_NEXT, DrawNextHandler);
            subscriber.SubscribeCommand(Act.REPLAY_SPEED_CHANGED, ChangeSpeed);
            subscriber.SubscribeCommand(Act.CHANGED_CURRENT_FRAME, ChangeCurrentFrame);
            subscriber.SubscribeCommand(Act.START_REPLAY, Replay);
            subscriber.SubscribeCommand(Act.REDRAW, ReDraw);
            subscriber.SubscribeCommand(Act.FLIP_BOARD_VERTICALLY, FlipDeviceVertically);
            subscriber.SubscribeCommand(Act.FLIP_BOARD_HORIZONTALLY, FlipDeviceHorizontally);
        }

        public int CurrentFrameNo => _session?.CurrentFrameNo ?? -1;
        /// <summary>
        /// Only ChangeStatus sets this, and it also tells the painters. DrawNext,
        /// SetCurrentPosition and ReDraw act only while the status is Stopped.
        /// </summary>
        public PlayerStatus Status { get; private set; }

        /// <summary>
        /// Returns the whole session unless a positive duration shorter than the session is asked
        /// for. In that case it builds a new Session holding only frames stamped within that many
        /// seconds of the last frame. For example, asking for 10 s with the last frame at t = 30 s
        /// keeps frames after t = 20 s. The frame exactly at 20 s is dropped because the comparison
        /// is strict.
        /// </summary>
        public ISession GetSession(int durationInSecond = 0)
        {
            if (durationInSecond <= 0 || _session.FramesCount == 0)
            {
                return _session;
            }

            if (_session.GetDurationInSec() <= durationInSecond)
            {
                return _session;
            }

            IDataFrame lastFrame = _session.GetFrame(_session.FramesCount - 1);

            // Video path, the three maxima and the putter calibration flag carry over. Of the
            // markers, only Click ones are copied, through TryCopyMarkerClick.
            var session = new Session(_session.Data.Copy(f => f.TimeStamp > lastFrame.TimeStamp.AddSeconds(-1 * durationInSecond)))
            {
                PathToVideo = _session.PathToVideo,
                BothMax = _session.BothMax,
                LeadMax = _session.LeadMax,
                PowerMax = _session.PowerMax,
                UseCalibrationForPutter = _session.UseCalibrationForPutter
            };

            TryCopyMarkerClick(_session, session);

            return session;
        }

        /// <summary>
        /// Shifts each Click marker back by the number of frames cut from the front. For example,
        /// with 500 full frames and 200 kept, 300 frames are cut: a click at 350 lands at 50, and
        /// one at 250 becomes -50 and is skipped. This relies on the cut keeping the latest frames,
        /// which GetSession's timestamp filter gives.
        /// </summary>
        private void TryCopyMarkerClick(ISession fullSession, ISession cutSession)
        {
            if (fullSession.Markers.Count < 1) return;
            for (int i = 0; i < fullSession.Markers.Count; i++)
            {
                if (fullSession.Markers[i].Label.Name == "Click")
                {
                    var frameNo = fullSession.Markers[i].FrameNo - (fullSession.FramesCount - cutSession.FramesCount);
                    // A click in the part cut away stays with the full session.
                    if (frameNo < 0) continue;
                    AddMarker(cutSession, frameNo, "Click");
                }
            }
        }

        /// <summary>
        /// Adds the marker only when a label with that name exists in the marker label repository;
        /// otherwise the session is left as it is. TimeInSeconds is measured from frame 0 of the
        /// target session, so a copied click gets a time relative to the start of the cut.
        /// </summary>
        private void AddMarker(ISession session, int frameNo, string markerName)
        {
            var label = Di.Get<IMarkerLabelRepository>().Get().FirstOrDefault(x => x.Name == markerName);
            if (label == null)
            {
                return;
            }

            DateTime timeStamp = session.GetFrameInfo(frameNo).TimeStamp;
            double timeInSeconds = timeStamp.Subtract(session.GetFrameInfo(0).TimeStamp).TotalSeconds;
            var marker = new Marker(IdGenerator.NextId())
            {
                FrameNo = frameNo,
                Time = timeStamp,
                TimeInSeconds = timeInSeconds,
                Label = label
            };
            session.Markers.Add(marker);
        }

        /// <summary>
        /// Loading the session that is already current does nothing: no stop, rebuild or redraw.
        /// Equals decides what counts as the same session.
        /// </summary>
        public void LoadSession(ISession session)
        {
            if (_session != null && _session.Equals(session))
            {
                return;
            }

            // Stopping before _session is swapped ends any recording or replay of the old session
            // and makes the draw loop exit.
            Stop();

            _sessionStoreRebuilder.Rebuild(session);

            _session = session;
            // A marker selection belongs to the previous session. Clearing it makes step commands
            // move the frame rather than a marker.
            GolfConfig.App.SelectedMarkerId = null;

            AppSetting appSetting = AppSetting.Create();

            // The saved flip is read before ResetFlipSettings saves it as false. The flip handlers
            // toggle the saved value, so the acts dispatched below turn the flip back on from an
            // unflipped board; without the reset they would turn it off.
            bool hor = appSetting.BoardFlipHorizontal;
            bool ver = appSetting.BoardFlipVertical;

            ResetFlipSettings(_session.Device);

            _logger.Log("before fix Mask");

            FixMasks();
            
            _logger.Log("after fix Mask");

            // Painters are reassigned to the formula pack set up for this session before the first
            // draw. DrawCurrentFrame then draws the current frame if it is in range.
            ReassignPainters();
            DrawCurrentFrame();

            // После темповой инициализации сессии , нам нужно добавить зеркалирование если это было нужно.
            if (hor)
            {
                _dispatcher.Dispatch(Act.FLIP_BOARD_HORIZONTALLY);
            }

            if (ver)
            {
                _dispatcher.Dispatch(Act.FLIP_BOARD_VERTICALLY);
            }
        }

        /// <summary>
        /// Keeps the masks only when there are exactly three and the second and third are named
        /// c_m_1 and c_m_2. Otherwise every mask after the first is removed and the two default
        /// masks are appended, so a session with at least one mask ends with its first mask
        /// followed by the two defaults.
        /// </summary>
        private void FixMasks()
        {
            _logger.Log($"start fix Mask  count mask = {_session.Masks.Count}");

            if (_session.Masks.Count == 3 && _session.Masks[1].Name == "c_m_1" && _session.Masks[2].Name == "c_m_2")
            {
                return;
            }

            _logger.Log($"before while  count mask = {_session.Masks.Count}");

            while (_session.Masks.Count > 1)
            {
                _session.Masks.RemoveAt(1);
            }

            _logger.Log($"after while  count mask = {_session.Masks.Count}");

            AddTwoDefaultCalibrationMasks(_session);

            _logger.Log($"finish fixmask  count mask = {_session.Masks.Count}");
        }

        /// <summary>
        /// Returns null and changes nothing when no live device can be cloned. Otherwise it
        /// switches to Recording and builds a fresh session from the clone. It gives that session
        /// calibration masks and maxima, restores the saved flip as LoadSession does, and returns a
        /// starter; recording begins only when the starter's StartRecording is called.
        /// </summary>
        public ISessionRecordingStarter PrepareToRecord(bool isLive, bool isCalibration)
        {
            var device = LiveDevice.Instance.CloneDevice();
            if (device == null)
            {
                return null;
            }

            ChangeStatus(PlayerStatus.Recording);

            var session = _sessionFactory.Create(device, device.GetDeviceInfo(), isLive, isCalibration);

            _session = session;
            GolfConfig.App.SelectedMarkerId = null;

            MakeDynaMaskFromCalibrationSession(device, _session);

            AppSetting appSetting = AppSetting.Create();

            bool hor = appSetting.BoardFlipHorizontal;
            bool ver = appSetting.BoardFlipVertical;

            ResetFlipSettings(_session.Device);

            //// После темповой инициализации сессии , нам нужно добавить зеркалирование если это было нужно.
            if (hor)
            {
                _dispatcher.Dispatch(Act.FLIP_BOARD_HORIZONTALLY);
            }

            if (ver)
            {
                _dispatcher.Dispatch(Act.FLIP_BOARD_VERTICALLY);
            }

            // The lambda captures this session, so StartRecordingAsync can later tell whether the
            // player has moved on to another session or stopped.
            return new SessionRecordingStarter
            {
                Session = session,
                StartRecording = () => StartRecordingAsync(session)
            };
        }

        /// <summary>
        /// Outside Putt mode, it looks up the current student's sessions named #Calibration-
        /// followed by the text after the first N in the second underscore-separated part of the
        /// device file name; for example "a_bN42_c" gives #Calibration-42. From the newest of them
        /// it copies the c_m_1 and c_m_2 masks, recoloured red and green, and the three maxima, and
        /// sets UseCalibrationForPutter to 1. Putt mode, and every lookup that finds no session, no
        /// file or not both masks, falls back to the default maxima, flag 0 and the two default
        /// masks.
        /// </summary>
        private void MakeDynaMaskFromCalibrationSession(IMexDevice device, ISession session)
        {
            var setToDefWithError = false;
            var sessionRepository = Di.Get<ISessionRepository>();

            if (Di.Get<IAppStore>().GetState().Mode == AppMode.Putt)
            {
                setToDefWithError = true;
            }
            else
            {
                var sessionName = "#Calibration-" + session.Device.FileName.Split('_')[1].Split('N')[1];
                var calibrationSessions = sessionRepository.Load(x => x.Student.Id == GolfConfig.App.CurrentStudentId && x.Name == sessionName);
                if (calibrationSessions.Any())
                {
                    _logger.Log("We have list of calibration sessions");
                    
                    // When several calibration sessions share the name, the one with the latest
                    // StartTimeRecording is used.
                    var calibrationSession = calibrationSessions.OrderByDescending(x => x.StartTimeRecording).First();
                    if (calibrationSession != null)
                    {
                        _logger.Log("We have calibration session id = " + calibrationSession.Id + " try add mask");
                        if (sessionRepository.CheckFileExists(calibrationSession.Id))
                        {
                            var calibrationFullSession = sessionRepository.Get(calibrationSession.Id);
                            var firstMask = calibrationFullSession.Masks.GetByName("c_m_1"); // red
                            var secondMask = calibrationFullSession.Masks.GetByName("c_m_2");

                            if (firstMask != null && secondMask != null)
                            {
                                firstMask.Color = AppColor.Red.Compatible();
                                secondMask.Color = AppColor.Green.Compatible();

                                session.Masks.Add(new DrawnMask(firstMask, AppColor.Red.Compatible(), "DynaFirst"));
                                session.Masks.Add(new DrawnMask(secondMask, AppColor.Green.Compatible(), "DynaSecond"));

                                // The maxima come from the session entry returned by the query,
                                // not from the fully loaded calibration session.
                                session.BothMax = calibrationSession.BothMax;
                                session.LeadMax = calibrationSession.LeadMax;
                                session.PowerMax = calibrationSession.PowerMax;
                                session.UseCalibrationForPutter = 1;
                            }
                            else
                            {
                                _logger.Log("We have a calibration session, but this session hasnt dyna masks");
                                setToDefWithError = true;
                            }
                        }
                        else
                        {
                            _logger.Log("We have a calibration session header, but we don't have a file for this session");
                            setToDefWithError = true;
                        }
                    }
                    else
                    {
                        _logger.Log("We have not calibration sessions");
                        setToDefWithError = true;
                    }
                }
                else
                {
                    setToDefWithError = true;
                }
            }

            if (setToDefWithError)
            {
                _logger.Log("We have default mask");
                session.BothMax = BOTH_MAX;
                session.LeadMax = LEAD_MAX;
                session.PowerMax = POWER_MAX;
                session.UseCalibrationForPutter = 0;
                AddTwoDefaultCalibrationMasks(session);
            }
        }

        /// <summary>
        /// Clears the device's 2D mirror and rotation and saves both board flip settings as false,
        /// so device and settings agree on an unflipped board. Callers that mean to restore the
        /// flip read the saved values before calling this.
        /// </summary>
        private void ResetFlipSettings(IMexDevice device)
        {
            DrawPreferences2D drawPrefs2D = device.SettingsPack.DrawPrefs2D;

            drawPrefs2D.Flip = false;
            drawPrefs2D.RotateDegree = 0;
            AppSetting appSetting = AppSetting.Create();
            appSetting.BoardFlipVertical = false;
            appSetting.BoardFlipHorizontal = false;
            appSetting.Save();
        }

        /// <summary>
        /// Marks the named painter disabled, takes it out of the list and returns it, so the caller
        /// gets the painter back although it no longer draws. A name that is not listed gives null.
        /// </summary>
        public IPlayerPerformer RemovePainter(string name)
        {
            var painter = GetPainter(name);

            if (painter == null)
            {
                return null;
            }

            painter.IsDisabled = true;

            if (_paintersList.IndexOf(painter) == -1)
            {
                return painter;
            }

            try
            {
                _paintersList.Remove(painter);
            }
            catch (Exception ex)
            {
                _logger?.Error(ex);
            }

            return painter;
        }

        public IPlayerPerformer GetPainter(string name)
        {
            return _paintersList.FirstOrDefault(x => x.Name == name);
        }

        /// <summary>
        /// The wrapper shows later additions and removals made through AddPainter and
        /// RemovePainter, but cannot change the list itself.
        /// </summary>
        public IList<IPlayerPerformer> GetPainters()
        {
            return _paintersList.AsReadOnly();
        }

        /// <summary>
        /// A painter added once a session exists is assigned at once, so it can draw without
        /// waiting for the next reassignment. Before any session exists, the next ReassignPainters
        /// assigns it.
        /// </summary>
        public void AddPainter(IPlayerPerformer playerPerformer)
        {
            if (_paintersList.Exists(x => x.Name == playerPerformer.Name))
            {
                return;
            }

            EarlyPainterAssign(playerPerformer);

            _paintersList.Add(playerPerformer);
        }

        /// <summary>
        /// Goes through SetCurrentPosition, so it does nothing unless the player is stopped, and it
        /// does not draw the frame itself.
        /// </summary>
        public void GoToLastFrame()
        {
           SetCurrentPosition(_session.Data.FramesCount - 1);
        }

        /// <summary>
        /// Painters are told on the UI thread, after Status has already changed. A call repeating
        /// the current status is ignored, so painters are not told the same status twice in a row.
        /// </summary>
        private void ChangeStatus(PlayerStatus status)
        {
            if (Status == status)
            {
                return;
            }

            Status = status;

            _uiThread.Execute(() =>
            {
                try
                {
                    _paintersList.For(x => x.ChangeStatus(status));
                }
                catch (Exception ex)
                {
                    _logger?.Error(ex);
                }
            });
        }

        /// <summary>
        /// Each flip command toggles one saved axis and applies both axes to the device. It then
        /// redraws if stopped and announces the new pair in horizontal, vertical order.
        /// </summary>
        private void FlipDeviceVertically(IAct act)
        {
            AppSetting appSetting = AppSetting.Create();
            appSetting.BoardFlipVertical = !appSetting.BoardFlipVertical;
            appSetting.Save();
            SetupFlip(_session.Device, appSetting.BoardFlipVertical, appSetting.BoardFlipHorizontal);
            ReDraw();
            _dispatcher.Dispatch(new BoardFlipChangedAct(appSetting.BoardFlipHorizontal, appSetting.BoardFlipVertical));
        }

        private void FlipDeviceHorizontally(IAct act)
        {
            AppSetting appSetting = AppSetting.Create();
            appSetting.BoardFlipHorizontal = !appSetting.BoardFlipHorizontal;
            appSetting.Save();
            SetupFlip(_session.Device, appSetting.BoardFlipVertical, appSetting.BoardFlipHorizontal);
            ReDraw();
            _dispatcher.Dispatch(new BoardFlipChangedAct(appSetting.BoardFlipHorizontal, appSetting.BoardFlipVertical));
        }

        /// <summary>
        /// A vertical flip is drawn as a 180-degree rotation plus an inverted mirror, because the
        /// rotation alone turns the board both ways. The cases are: vertical only gives rotate 180
        /// with Flip true; both gives rotate 180 with Flip false; horizontal only gives rotate 0
        /// with Flip true.
        /// </summary>
        private void SetupFlip(IMexDevice device, bool flipV, bool flipH)
        {
            device.SettingsPack.DrawPrefs2D.Flip = flipH;
            if (flipV)
            {
                device.SettingsPack.DrawPrefs2D.RotateDegree = 180;
                device.SettingsPack.DrawPrefs2D.Flip = !device.SettingsPack.DrawPrefs2D.Flip;
            }
            else
            {
                device.SettingsPack.DrawPrefs2D.RotateDegree = 0;
            }
        }

        private void EarlyPainterAssign(IPlayerPerformer playerPerformer)
        {
            if (_session == null)
            {
                return;
            }

            playerPerformer.Assign(this, _formulaPack, IsLive());
        }

        /// <summary>
        /// Drawing is switched off while the formula pack is re-initialised for the session and
        /// computed for frame 0. This keeps a redraw or the draw loop from drawing with a
        /// half-updated pack; drawing is switched back on afterwards.
        /// </summary>
        private void ReassignPainters()
        {          
            DisableDrawing();

            _formulaPack.Init(_session);
            _formulaPack.Calc(0);

            ReassignPainters(this, _formulaPack, IsLive());

            EnableDrawing();
        }
        private void ReassignPainters(ISessionPlayer player, IFormulaPack pack, bool isLive)
        {
            _uiThread.Execute(() =>
            {
                try
                {
                    _paintersList.For(a => a.Assign(player, pack, isLive));
                }
                catch (Exception ex)
                {
                    _logger?.Error(ex);
                }
            });
        }

        /// <summary>
        /// Nothing awaits the replay task, so the continuation is what logs its faults.
        /// </summary>
        private void Replay(IAct act)
        {
            var replayAct = (StartReplayAct)act;
            ReplayAsync(replayAct.IsForward, replayAct.IsInfinity)
                .ContinueWith(t => _logger.Error(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// The status is set to Playing before the draw loop starts, because DrawInTask exits at
        /// once while the status is Stopped.
        /// </summary>
        private async Task ReplayAsync(bool forward, bool isInfinity = false)
        {
            ChangeStatus(PlayerStatus.Playing);
            StartDrawTask();
            // A finite replay stops the player when playback completes or faults, and a fault is
            // rethrown so Replay logs it. An infinite replay leaves the status at Playing until
            // something calls Stop.
            if (!isInfinity)
            {
                // A replay that Stop ended (its task cancelled) leaves the player, and the replay that may follow, as they are.
                await _sessionPlayback.Start(_session, forward,isInfinity).ContinueWith(t => { if (!t.IsCanceled) ProcessFinishedTask(t); });
            }
            else
            {
                await _sessionPlayback.Start(_session, forward,isInfinity);
            }
        }

        /// <summary>
        /// The flag is set before painters are disabled, so code that checks it stops drawing
        /// first. EnableDrawing turns every listed painter back on, whatever state it had before.
        /// </summary>
        private void DisableDrawing()
        {
            _disableDrawing = true;
            try
            {
                _paintersList.For(x => x.IsDisabled = true);
            }
            catch (Exception ex)
            {
                _logger?.Error(ex);
            }
        }

        private void EnableDrawing()
        {
            _paintersList.For(x => x.IsDisabled = false);
            _disableDrawing = false;
        }

        private void DrawNextHandler(IAct act = null)
        {
            DrawNext(1);
        }

        private void DrawPrevHandler(IAct act = null)
        {
            DrawNext(-1);
        }

        /// <summary>
        /// Steps only while stopped. With no marker selected it moves the current frame by sign,
        /// clamped by SetCurrentPosition, and draws it; otherwise it moves the selected marker
        /// instead.
        /// </summary>
        private void DrawNext(int sign)
        {
            if (Status != PlayerStatus.Stopped)
            {
                return;
            }

            if (GolfConfig.App.SelectedMarkerId == null)
            {
                SetCurrentPosition(CurrentFrameNo + sign);

                DrawCurrentFrame();
            }
            else
            {
                SetMarkerPosition(sign);
            }
        }

        /// <summary>
        /// Clamps the marker to the range 0 to FramesCount-1; for example, a marker at frame 0
        /// stepped by -1 stays at 0. It then recomputes the marker's time from frame 0 and
        /// announces the whole marker list.
        /// </summary>
        private void SetMarkerPosition(int sign)
        {
            Marker selectedMarker = _session.Markers.First(m => m.Id == GolfConfig.App.SelectedMarkerId);
            int framesCount = _session.FramesCount;
            int newFrameNo = selectedMarker.FrameNo + sign;
            if (newFrameNo >= framesCount)
            {
                selectedMarker.FrameNo = framesCount - 1;
            }
            else if (newFrameNo < 0)
            {
                selectedMarker.FrameNo = 0;
            }
            else
            {
                selectedMarker.FrameNo = newFrameNo;
            }

            selectedMarker.Time = _session.GetFrameInfo(selectedMarker.FrameNo).TimeStamp;
            selectedMarker.TimeInSeconds = selectedMarker.Time.Subtract(_session.GetFrameInfo(0).TimeStamp).TotalSeconds;
            _dispatcher.Dispatch(new MarkersWereChangedAct(_session.Markers));
        }

        /// <summary>
        /// Returns the frame number it tried to draw. The draw loop keeps that number as its last
        /// position even when DrawFrame skipped the frame.
        /// </summary>
        private int DrawCurrentFrame()
        {
            int currentFrameNo = CurrentFrameNo;
            DrawFrame(currentFrameNo);
            return currentFrameNo;
        }
        /// <summary>
        /// Moves to the requested frame and redraws; both steps are ignored unless the player is
        /// stopped.
        /// </summary>
        private void ChangeCurrentFrame(IAct act)
        {
            var newPosition = ((ChangeCurrentFrameAct)act).FrameNo;
            SetCurrentPosition(newPosition);
            ReDraw();
        }
        /// <summary>
        /// A settings pack change re-initialises the formula pack and painters for the current
        /// session before redrawing.
        /// </summary>
        private void Refresh(IAct act)
        {
            ReassignPainters();
            ReDraw();
        }

        /// <summary>
        /// Skips positions outside the session, an empty session, and any call while drawing is
        /// disabled. A StopSessionException stops the player; other errors are only logged, so one
        /// bad frame does not end the draw loop.
        /// </summary>
        private void DrawFrame(int position)
        {
            if (position < 0 || position >= _session.FramesCount || _session.FramesCount == 0 || _disableDrawing)
            {
                return;
            }

            try
            {
                _formulaPack.Calc(position);
                DrawFrameByPainters(position);
            }
            catch (StopSessionException)
            {
                Stop();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Only painters with IsActive set draw, and they are copied to a separate list first, so
        /// changes to the painter list during drawing do not affect this pass. If the frame cannot
        /// be read, the error is logged and nothing is drawn.
        /// </summary>
        private void DrawFrameByPainters(int position)
        {
            List<IPlayerPerformer> painters = _paintersList.Where(x => x.IsActive).ToList();
            IDataFrame frame;
            try
            {
                frame = _session.GetFrame(position);
            }
            catch (Exception ex)
            {
                _logger.Log("Error: " + ex.Message);
                return;
            }
            
            foreach (var painter in painters)
            {
                painter.Draw(position, frame);
            }
        }

        private async Task StartRecordingAsync(ISession session)
        {

            // Эта команда у нас запускает рисование того что есть, или какой-либо анимации, что бы плеер не был пустым.
            // Например, когда идет новаая сессия в лаборатории собраны параметры. Вот этот эктив говорит о том что надо запустить какой-либо плеер.
            await _dispatcher.DispatchAsync(new RecordingStartedAct(IsLive())).ConfigureAwait(false);

            // A recording stopped, or followed by another, while the act went round starts nothing.
            if (_session != session || Status != PlayerStatus.Recording)
            {
                return;
            }

            // Painters are reassigned with the live session before the loop starts drawing its
            // frames.
            ReassignPainters();

            StartDrawTask();

            // Каждое приложение по разному будет грузить файлы в плеер.
            ISessionStore sessionStore = session;
            // In Lab, Auto and Manual modes the recorder writes into a SessionLoop sized by that
            // mode's configured seconds. In any other mode it records straight into the session.
            var state = Di.Get<IAppStore>().GetState();
            switch (state.Mode)
            {
                case AppMode.Lab:
                    sessionStore = new SessionLoop(_formulaPack, session, GolfConfig.App.LiveSessionLoopSecondSize);
                    break;
                case AppMode.Auto:
                    sessionStore = new SessionLoop(_formulaPack, session, GolfConfig.App.AutoSessionLoopSecondSize);
                    break;
                case AppMode.Manual:
                    sessionStore = new SessionLoop(_formulaPack, session, GolfConfig.App.ManualSessionLoopSecondSize);
                    break;
            }

            // Recorders start one at a time, and only for the recording still current, so a start overtaken since
            // the check above starts nothing either.
            Task recording;
            lock (_sync)
            {
                if (_session != session || Status != PlayerStatus.Recording)
                {
                    return;
                }

                recording = _sessionRecorder.Start(sessionStore);
            }

            // A recorder that Stop ended (its task cancelled), or the end of a recording that another has followed,
            // leaves the player as it is.
            await recording.ContinueWith(t => { if (!t.IsCanceled && _session == session) ProcessFinishedTask(t); }).ConfigureAwait(false);
        }

        /// <summary>
        /// Runs when a recorder or finite replay ends. It stops the player and rethrows a fault's
        /// exception, so the task built by ContinueWith faults and whoever awaits it sees the
        /// error.
        /// </summary>
        private void ProcessFinishedTask(Task task)
        {
            Stop();

            if (task.IsFaulted && task.Exception != null)
            {
                throw task.Exception;
            }
        }

        /// <summary>
        /// Always tells recorder and playback to stop, even when already stopped. It changes the
        /// status and dispatches PLAYER_STOPPED only on an actual change, and the Stopped status is
        /// what ends the draw loop.
        /// </summary>
        public void Stop()
        {
            _sessionRecorder.Stop();
            _sessionPlayback.Stop();
            if (Status != PlayerStatus.Stopped)
            {
                ChangeStatus(PlayerStatus.Stopped);
                _dispatcher.Dispatch("PLAYER_STOPPED");
            }
        }

        /// <summary>
        /// Disposes playback and recorder first, then drops the session, disposes each painter and
        /// sets the painter list to null.
        /// </summary>
        public void Dispose()
        {
            _sessionPlayback?.Dispose();
            _sessionRecorder?.Dispose();

            _session = null;

            _paintersList.For(x => x.Dispose());
            _paintersList = null;
        }

        /// <summary>
        /// Redraws only while stopped with drawing enabled; while playing or recording, the draw
        /// loop does the drawing.
        /// </summary>
        private void ReDraw(IAct act = null)
        {
            if (Status == PlayerStatus.Stopped && !_disableDrawing)
            {
                DrawCurrentFrame();
            }
        }

        public bool IsLive()
        {
            return _session != null && _session.IsLive;
        }

        private void ChangeSpeed(IAct act)
        {
            var speed = ((ChangeReplaySpeedAct)act).ReplaySpeed;
            _sessionPlayback.ChangeSpeed(speed);
        }

        /// <summary>
        /// Selecting no student switches the app to Lab mode and keeps the session. Selecting a
        /// student stops the player and shows an empty session.
        /// </summary>
        private void StudentSelected(IAct act)
        {
            var student = ((StudentSelectedAct)act).Student;
            if (student == null)
            {
                _dispatcher.Dispatch(new ChangeModeAct(AppMode.Lab));
                return;
            }
            Stop();
            Clear();
        }

        /// <summary>
        /// Replaces the session with a one-frame blank session on a fresh live device clone, with
        /// drawing off during the swap, then redraws that frame.
        /// </summary>
        public void Clear()
        {
            DisableDrawing();

            _session = CreateEmptySession();
            GolfConfig.App.SelectedMarkerId = null;

            EnableDrawing();
            ReDraw();
        }


        /// <summary>
        /// Builds one frame of the device's frame size, stamped now and in mg units, in a session
        /// marked live and not calibration. Returns null when no live device can be cloned.
        /// </summary>
        private ISession CreateEmptySession()
        {
            var device = LiveDevice.Instance.CloneDevice();

            if (device == null)
            {
                return null;
            }

            var data = new SessionData(device, DeviceInfo.Empty(),
                GolfConfig.App.RevisionVersion, new DrawnMaskCollection(),BrisaVoDataUnits.mg);

            data.AddFrame(new Frame(device.Settings.FrameSize, DateTime.Now,new GainDelay())
            {
                Units = BrisaVoDataUnits.mg
            });

            return new Session(data)
            {
                CurrentFrameNo = 0,
                IsLive = true,
                IsCalibration = false
            };
        }

        /// <summary>
        /// Starts the draw loop as a long-running task unless one is running. The check and start
        /// happen under _sync, so two callers cannot both start a loop.
        /// </summary>
        private void StartDrawTask()
        {
            lock (_sync)
            {
                if (_drawTask != null)
                {
                    return;
                }

                _drawTask = Task.Factory.StartNew(DrawInTask, System.Threading.CancellationToken.None,
                    TaskCreationOptions.LongRunning, TaskScheduler.Default);
            }
        }

        /// <summary>
        /// Метод отвечает за изменение позиции текущего кадра.
        /// </summary>
        /// <param name="newPosition">Требуемая позиция текущего кадра.</param>
        private void SetCurrentPosition(int newPosition)
        {
            // Clamps the position to the range 0 to FramesCount-1. For example, with 120 frames a
            // request for 130 gives 119 and a request for -3 gives 0. With no frames, a
            // non-negative request becomes -1, and a negative one stays as given.
            if (_session == null)
            {
                return;
            }

            if (Status != PlayerStatus.Stopped)
            {
                return;
            }

            int framesCount = _session.FramesCount;
            if (newPosition >= framesCount)
            {
                newPosition = framesCount - 1;
            }
            else if (newPosition < 0 && framesCount > 0)
            {
                newPosition = 0;
            }

            _session.CurrentFrameNo = newPosition;
        }


        /// <summary>
        /// Polls every 20 ms while not stopped and draws only when the current frame has changed
        /// since its last draw. While recording, it first moves the current frame to the newest
        /// recorded frame, but never moves it backwards.
        /// </summary>
        private async Task DrawInTask()
        {
            int lastPosition = -1;
            while (Status != PlayerStatus.Stopped)
            {
                if (Status == PlayerStatus.Recording)
                {
                    var lastFrameNo = _session.FramesCount - 1;
                    if (lastFrameNo > CurrentFrameNo)
                    {
                        _session.CurrentFrameNo = lastFrameNo;
                    }
                }
                if (!_disableDrawing && lastPosition != CurrentFrameNo)
                {
                    lastPosition = DrawCurrentFrame();
                }
                await Task.Delay(20).ConfigureAwait(false);
            }

            // The field is cleared under the same lock StartDrawTask uses, so a start that comes
            // after this point creates a new loop rather than relying on this one, which is
            // ending.
            lock (_sync)
            {
                _drawTask = null;
            }

            // One last draw catches a frame change made after the loop's final check, such as a
            // replay or recording step that ended just before the stop.
            if (!_disableDrawing && lastPosition != CurrentFrameNo)
            {
                DrawCurrentFrame();
            }

            // A recording or replay that began as this loop ended draws in a loop of its own.
            if (Status != PlayerStatus.Stopped)
            {
                StartDrawTask();
            }
        }

        /// <summary>
        /// Fills columns xFrom to 15. Rows 0 to 5 go to the first mask and rows 6 to 14 to the
        /// second, because the second inner loop continues from where y stopped. xFrom is 10 for
        /// product ids 14, 15 and 18 and 12 otherwise, so the default gives 4 columns of 6 and 9
        /// cells. Only the first mask is set active.
        /// </summary>
        private void AddTwoDefaultCalibrationMasks(ISession session)
        {
            int x, y;
            int xTo = 15;
            int yFrom = 0, secondYEnd = 15;
            int firstYTo = 5;

            int xFrom;
            switch (session.Device.GetDeviceInfo().ProductId)
            {
                case 14:
                case 15:
                case 18:
                    xFrom = 10;
                    break;
                default:
                    xFrom = 12;
                    break;
            }

            var firstMask = new DrawnMask(session.FrameSize,AppColor.Blue.Compatible(), "DefaultFirst");
            var secondMask = new DrawnMask(session.FrameSize, AppColor.Yellow.Compatible(), "DefaultSecond");

            for (x = xFrom; x <= xTo; x++)
            {
                for (y = yFrom; y <= firstYTo; y++)
                {
                    firstMask.Set(x, y, true);
                }

                for (; y < secondYEnd; y++)
                {
                    secondMask.Set(x, y, true);
                }
            }

            firstMask.Active = true;
            session.Masks.Add(firstMask);
            session.Masks.Add(secondMask);
        }
    }

    /// <summary>
    /// Hands the prepared session to the caller together with a delegate that starts recording it.
    /// Nothing is recorded until StartRecording is invoked.
    /// </summary>
    public class SessionRecordingStarter : ISessionRecordingStarter
    {
        public ISession Session { get; set; }
        public Func<Task> StartRecording { get; set; }
    }
}
