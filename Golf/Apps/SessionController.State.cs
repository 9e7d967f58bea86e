/*
 * Holds the session part of the app state store and a middleware that passes new states on to
 * listeners. SessionReducer maps act codes to handlers that change the session state in place and
 * return it. AppReducer runs SessionReducer on every act it can handle, before its own handlers.
 * StateListenerMiddleware keeps the last state it passed on and calls the subscribed listeners
 * only when a state arrives with a higher StateId, so acts that left the state untouched reach no
 * listener.
 */
using Golf.Bl.Apps.States;
using BrisaVo.App.Acts.Store;
using System;
using System.Collections.Generic;
using BrisaVo.App.Acts;
using Golf.Bl.Acts;
namespace Golf.Apps
{
	public class SessionControllerState
	{
		public AppMode Mode { get; set; } = AppMode.Live;

	}

	public class StateListenerMiddleware : IStoreMiddleware<AppState>, IStateListenerSubscriber
	{
		/// <summary>
		/// Listeners run in the order they subscribed; the same action added twice runs twice.
		/// </summary>
		private readonly List<Action<AppState>> _executors;
		private AppState _lastState;

		public StateListenerMiddleware()
		{
			_executors = new List<Action<AppState>>();	
		}

		public void SubscribeStateListener(Action<AppState> executor)
		{
			_executors.Add(executor);
		}

		public void Execute(IList<IAct> acts, AppState state)
		{
			// AppReducer raises StateId only for acts that some reducer handles, so an unhandled
			// act arrives with an id already seen and stops here.
			if (_lastState.StateId >= state.StateId)
			{
				return;
			}

			_lastState = state;

			foreach (var executor in _executors)
			{
				executor(state);
			}
		}
	}

	public class SessionReducer : IReducer<SessionState>
	{
		private readonly IDictionary<string, Func<SessionState, IAct, SessionState>> _dictionary = new Dictionary<string, Func<SessionState, IAct, SessionState>>();

		public SessionReducer()
		{
			_dictionary.Add(Act.SESSION_WAS_LOADED, sessionWasLoaded);
			_dictionary.Add(Act.SETTINGS_PACK_CHANGED, settingsPackChanged);
			_dictionary.Add(Act.STOP_PLAYER, stopPlayer);
		}

		public SessionState GetInitial() => new SessionState();

		/// <summary>
		/// Unknown codes return the state untouched; every handler changes the state it is given
		/// and returns that same object.
		/// </summary>
		public SessionState Reduce(SessionState old, IAct action) => _dictionary.TryGetValue(action.Code, out var func) ? func(old, action) : old;
         
        public bool IsApplicable(IAct act) => _dictionary.ContainsKey(act.Code);

		private SessionState sessionWasLoaded(SessionState old, IAct act)
		{
			var loadedAct = (SessionWasLoadedAct)act;
			var session = loadedAct.Session;
			old.Session = session;
			old.IsPresent = session != null;
			// Without a settings pack, the display flags keep the values they had before this
			// load.
			var pack = session?.Device?.SettingsPack;

			if (pack != null)
			{
				var drawPrefs2D = pack.DrawPrefs2D;
				old.IsQuadrantVisible = drawPrefs2D.DrawQuadrants;
				old.IsSessionCalibrated = pack.PlayerSettings.ShowCalibrated;
				old.IsSessionInterpolated = drawPrefs2D.UseInterpolation;
				old.IsDrawGrid = drawPrefs2D.DrawGrid;
				old.IsDrawPressureNumber = drawPrefs2D.DrawText;
				old.IsDrawCenterOfGravity = drawPrefs2D.DrawCenterOfGravity;
			}

			return old;
		}

		private SessionState settingsPackChanged(SessionState old, IAct act)
		{
			var changedAct = (SettingsPackChangedAct)act;
			var pack = changedAct.Pack;
			var drawPrefs2D = pack.DrawPrefs2D;
			old.IsQuadrantVisible = drawPrefs2D.DrawQuadrants;
			old.IsSessionCalibrated = pack.PlayerSettings.ShowCalibrated;
			old.IsSessionInterpolated = drawPrefs2D.UseInterpolation;
			old.IsDrawGrid = drawPrefs2D.DrawGrid;
			old.IsDrawPressureNumber = drawPrefs2D.DrawText;
			old.IsDrawCenterOfGravity = drawPrefs2D.DrawCenterOfGravity;
			return old;
		}

		private SessionState stopPlayer(SessionState old, IAct act)
		{
			// Stopping the player marks a session as present, even if none was loaded.
			old.IsPresent = true;
			return old;
		}
		
	}
}
