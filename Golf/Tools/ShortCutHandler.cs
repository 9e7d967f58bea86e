/*
 * Maps keyboard keys to actions and runs them when Handle receives a key. Plain bindings and Ctrl
 * bindings live in separate tables. Action codes and acts are wrapped in closures that send the
 * act through the dispatcher passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Golf.Bl.Acts;
using BrisaVo.App.Acts;
using BrisaVo.App.Acts.Store;

namespace Golf.Tools
{
    public class ShortCutHandler : IShortCutHandler
    {
        private readonly IDispatcher _dispatcher;
        /// <summary>
        /// Holds the plain bindings. Dictionary.Add throws if a key is registered twice, so each
        /// key maps to exactly one action.
        /// </summary>
        private readonly Dictionary<Key, Action> _keysToCommand = new Dictionary<Key, Action>();
        private readonly Dictionary<Key, Action> _controlKeysToCommand = new Dictionary<Key, Action>();

        public ShortCutHandler(IDispatcher dispatcher) { _dispatcher = dispatcher; }

        public void Register(Key key, Action act) { _keysToCommand.Add(key, act); }

        public void Register(Key key, string actCode) { Register(key, new Act(actCode)); }

        public void Register(Key key, IAct act) { _keysToCommand.Add(key, () => _dispatcher.Dispatch(act)); }

        /// <summary>
        /// Only the Control flag matters: a modifier without Control registers nothing. The Act is
        /// built once here and reused on every key press.
        /// </summary>
        public void Register(Key key, ModifierKeys modifier, string actCode)
        {
            if (modifier.HasFlag(ModifierKeys.Control))
            {
                var act = new Act(actCode);
                _controlKeysToCommand.Add(key, () => _dispatcher.Dispatch(act));
            }
        }

        public void Register(Key key, ModifierKeys modifier, IAct act)
        {
            if (modifier.HasFlag(ModifierKeys.Control))
            {
                _controlKeysToCommand.Add(key, () => _dispatcher.Dispatch(act));
            }
        }

        public void Handle(Key key)
        {
            if (_keysToCommand.ContainsKey(key))
            {
                _keysToCommand[key].Invoke();
            }

            // Modifiers are read when the key arrives. If a key has both bindings, the plain one
            // runs and then, while Ctrl is held, the Ctrl one runs as well.
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control) &&
                _controlKeysToCommand.ContainsKey(key))
            {
                _controlKeysToCommand[key].Invoke();
            }
        }
    }
}
