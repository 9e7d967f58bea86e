/*
 * The program's store. Each consumed act runs through AppReducer; the new state then goes to the
 * middleware (first the state listeners), and the act to the command subscribers of its code,
 * also when no reducer knows it. Reducing is serialised; middleware and subscribers run on the
 * dispatching thread, outside the lock, so they may dispatch acts of their own. A subscriber that
 * throws is logged and the others still run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.App.Acts;
using BrisaVo.App.Acts.Store;
using BrisaVo.App.Logs;
using Golf.Bl.Apps.States;
using Golf.Bl.Apps.Stores;

namespace Golf.Apps.Stores
{
    public class AppStore : IAppStore
    {
        private readonly AppReducer _reducer = new AppReducer();
        private readonly StateListenerMiddleware _stateListeners = new StateListenerMiddleware();
        private readonly List<IStoreMiddleware<AppState>> _middlewares = new List<IStoreMiddleware<AppState>>();
        private readonly Dictionary<string, List<Action<IAct>>> _commands = new Dictionary<string, List<Action<IAct>>>();
        private readonly ILogger _logger;
        private readonly object _lock = new object();
        private AppState _state;

        public AppStore(ILogger logger)
        {
            _logger = logger;
            _state = _reducer.GetInitial();
            _middlewares.Add(_stateListeners);
            Dispatcher = new SingleActDispatcher(this);
        }

        public IDispatcher Dispatcher { get; }

        public AppState GetState()
        {
            lock (_lock)
                return _state;
        }

        public void Subscribe(IStoreMiddleware<AppState> middleware)
        {
            lock (_lock)
                _middlewares.Add(middleware);
        }

        public void SubscribeStateListener(Action<AppState> executor)
        {
            lock (_lock)
                _stateListeners.SubscribeStateListener(executor);
        }

        public void SubscribeCommand(string act, Action<IAct> action)
        {
            lock (_lock)
            {
                if (!_commands.TryGetValue(act, out var actions))
                    _commands[act] = actions = new List<Action<IAct>>();
                actions.Add(action);
            }
        }

        public void UnSubscribeCommand(string act, Action<IAct> action)
        {
            lock (_lock)
                if (_commands.TryGetValue(act, out var actions))
                    actions.Remove(action);
        }

        public void Consume(IList<IAct> acts)
        {
            AppState state;
            IList<IStoreMiddleware<AppState>> middlewares;
            lock (_lock)
            {
                foreach (var act in acts)
                    _state = _reducer.Reduce(_state, act);
                state = _state;
                middlewares = _middlewares.ToList();
            }

            foreach (var middleware in middlewares)
                run(() => middleware.Execute(acts, state), acts);

            foreach (var act in acts)
                foreach (var action in subscribersOf(act.Code))
                    run(() => action(act), acts);
        }

        private IList<Action<IAct>> subscribersOf(string code)
        {
            lock (_lock)
                return _commands.TryGetValue(code, out var actions) ? actions.ToList() : new List<Action<IAct>>();
        }

        private void run(Action action, IList<IAct> acts)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Store: {string.Join(", ", acts.Select(a => a.Code))}");
            }
        }
    }
}
