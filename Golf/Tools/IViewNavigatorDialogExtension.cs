/*
 * Extends IViewNavigator with a generic ShowDialog for view models, with optional arguments and
 * close and error callbacks.
 */
using System;
using Golf.Core;

namespace Golf.Tools {
	public interface IViewNavigatorDialogExtension : IViewNavigator {
		void ShowDialog<T>(object args = null, Action<T> onClose = null, Action<Exception> onError = null) where T : class, IViewModel;
	}
}
