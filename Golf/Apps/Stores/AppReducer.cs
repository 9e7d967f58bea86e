/*
 * Reduces the whole app state: each act code maps to a handler that edits the AppState in place,
 * while the session and video sub-reducers update their own parts. Reduce first checks that one of
 * the three reducers knows the code. It then raises StateId, runs the two sub-reducers and last
 * the matching app-level handler, so app handlers see the session and video parts already updated.
 * The raised StateId is what the listener middleware uses to decide whether to notify.
 */
using Golf.Bl.Acts;
using Golf.Bl.Apps.States;
using BrisaVo.App.Acts.Store;
using System;
using System.Collections.Generic;
using BrisaVo.App.Acts;
using Golf.Apps.Stores;
using Golf.Model.Configs;
using Golf.Acts;
using Golf.Player;

namespace Golf.Apps.Stores
{
	public class AppReducer: IReducer<AppState>
	{


		private readonly IDictionary<string, Func<AppState, IAct, AppState>> _dictionary = new Dictionary<string, Func<AppState, IAct, AppState>>();
		private readonly SessionReducer _session;
		private readonly VideoReducer _video;		

		public AppReducer()
		{
			_session = new SessionReducer();
			_video = new VideoReducer();

			_dictionary.Add(Act.RECORDING_STARTED, RecordingStarted);
			// The stop command and the stopped notice both clear the recording and replay flags;
			// STOP_PLAYER also runs the session reducer's own handler.
			_dictionary.Add(Act.STOP_PLAYER, StopPlayer);
			_dictionary.Add(Act.PLAYER_STOPPED, StopPlayer);
			_dictionary.Add(Act.START_REPLAY, StartReplay);
			_dictionary.Add(Act.STUDENT_SELECTED, StudentSelected);
			_dictionary.Add(Act.REPLAY_SPEED_CHANGED, ReplaySpeedChanged);
			_dictionary.Add(Act.CHANGE_MODE, ChangeMode);
			_dictionary.Add(Act.DEVICE_CONNECTED, DeviceConnected);
			_dictionary.Add(Act.DEVICE_DISCONNECTED, DeviceDisconnected);
			_dictionary.Add(Act.CROP_MARKER_ADDED, CropMarkerAdded);
			_dictionary.Add(Act.CROP_MARKERS_REMOVED, CropMarkersRemoved);
			_dictionary.Add(Act.SESSION_WAS_CROPPED, SessionWasCropped);
			_dictionary.Add(Act.SESSION_WAS_LOADED, SessionWasLoaded);

		}

		/// <summary>
		/// Replay starts at full speed.
		/// </summary>
		public AppState GetInitial() => new AppState
		{
			Session = _session.GetInitial(),
			ReplaySpeed = PlaybackSpeed.FullSpeed
		};
        
        

		public AppState Reduce(AppState old, IAct action)
		{
			// An unhandled act leaves StateId unchanged, which lets the listener middleware skip
			// it.
			if (!IsApplicable(action))
			{
				return old;
			}
			old.StateId++;
			old.Session = _session.Reduce(old.Session, action);
			old.Video = _video.Reduce(old.Video, action);

			// Acts that only a sub-reducer knows, such as SETTINGS_PACK_CHANGED, return here after
			// their part has changed.
			return _dictionary.TryGetValue(action.Code, out var func) ? func(old, action) : old;
		}
		
        public bool IsApplicable(IAct act) => _dictionary.ContainsKey(act.Code) || _session.IsApplicable(act) || _video.IsApplicable(act);
        
		private AppState RecordingStarted(AppState old, IAct act)
		{
			var startedAct = (RecordingStartedAct)act;
			// Live and stored recording exclude each other: IsLive true gives IsLiveRecording true
			// and IsRecording false, and IsLive false gives the reverse.
			old.IsLiveRecording = startedAct.IsLive;
			old.IsRecording = !startedAct.IsLive;
			return old;
		}

		private AppState StopPlayer(AppState old, IAct act)
		{
			old.IsRecording = false;
			old.IsLiveRecording = false;
			old.IsReplaying = false;

			return old;
		}

		private AppState StartReplay(AppState old, IAct act)
		{
			old.IsReplaying = true;
			return old;
		}
		private AppState StudentSelected(AppState old, IAct act)
		{
			var selectedAct = (StudentSelectedAct)act;
			old.Student = selectedAct.Student;
			// Besides the state, the selected student's id is also written to the global app
			// config.
			GolfConfig.App.CurrentStudentId = selectedAct.Student?.Id;
			
			return old;
		}

		private AppState ReplaySpeedChanged(AppState old, IAct act)
		{
			var speedAct = (ChangeReplaySpeedAct)act;
			old.ReplaySpeed = speedAct.ReplaySpeed;
			return old;
		}

		private AppState ChangeMode(AppState old, IAct act)
		{
			var modeAct = (ChangeModeAct)act;
			old.Mode = modeAct.Mode;
			// The cropping tool stays visible only if it already was and the new mode is Session;
			// for example, visible and switching to Live gives false, and hidden and switching to
			// Session stays hidden.
			old.IsCroppingToolVisible = old.IsCroppingToolVisible && modeAct.Mode == AppMode.Session;
			return old;
		}

		private AppState DeviceConnected(AppState old, IAct act)
		{
			old.IsDeviceConnected = true;
			return old;
		}

		private AppState DeviceDisconnected(AppState old, IAct act)
		{
			old.IsDeviceConnected = false;
			return old;
		}

		private AppState CropMarkerAdded(AppState old, IAct act)
		{
			old.IsCroppingToolVisible = true;
			return old;
		}
		
		private AppState CropMarkersRemoved(AppState old, IAct act)
		{
			old.IsCroppingToolVisible = false;
			return old;
		}

		private AppState SessionWasCropped(AppState old, IAct act)
		{
			old.IsCroppingToolVisible = false;
			return old;
		}

		


		/// <summary>
		/// A new load hides the cropping tool; the session reducer has already stored the loaded
		/// session.
		/// </summary>
		private AppState SessionWasLoaded(AppState old, IAct act)
		{
			old.IsCroppingToolVisible = false;
			return old;
		}

		
	}
}
