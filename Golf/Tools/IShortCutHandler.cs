/*
 * Declares how a key, with or without modifier keys, is bound to an Action, a string or an IAct,
 * and then handled.
 */
using System;
using System.Windows.Input;
using BrisaVo.App.Acts;

namespace Golf.Tools {
	/// <summary>
	/// Shortcut Handler interface
	/// </summary>
	public interface IShortCutHandler {

		void Register(Key key, Action act);

		void Register(Key key, string act);

		void Register(Key key, IAct act);

		void Register(Key key, ModifierKeys modifier, string act);

		void Register(Key key, ModifierKeys modifier,IAct act);

		/// <summary>
		/// Takes only the key, with no modifier argument.
		/// </summary>
		void Handle(Key key);
	}
}
