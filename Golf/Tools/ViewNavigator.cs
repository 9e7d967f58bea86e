/*
 * Opens views for view models by naming convention: the view-model type name with "ViewModel"
 * removed plus "View" is looked up among the Window and UserControl types of the running assembly.
 * A UserControl is wrapped in a borderless window owned by the main window. The view model found
 * in the view's DataContext then receives arguments, a close action and hooks to the window's
 * Loaded and Closed events. Child views are instead placed as ChildView panels on the Space canvas
 * of the ShellView, which therefore must be the application's main window. Arguments are always
 * linked before a window is shown, so they are in place when Loaded fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Golf.ChildViews;
using Golf.Core;
using Golf.Shell;
using BrisaVo.App;
using BrisaVo.App.Extensions;
using BrisaVo.App.Logs;
using System.Windows;
using System.Windows.Controls;
using Golf.Tools.MessageDialogView;

namespace Golf.Tools
{
    public class ViewNavigator : IViewNavigatorDialogExtension, IViewNavigator
    {
        private readonly ILogger _logger;
        private readonly IMessageDialog _messageDialog;
        /// <summary>
        /// Candidate view types, built on the first lookup and reused for the navigator's lifetime.
        /// </summary>
        private IList<Type> _viewTypes;

        public ViewNavigator(ILogger logger, IMessageDialog messageDialog)
        {
            _logger = logger;
            _messageDialog = messageDialog;
        }

        /// <summary>
        /// Modal; an exception while the window is shown is logged and turned into a warning
        /// instead of propagating to the caller.
        /// </summary>
        public void ShowDialog<T>(object args) where T : IViewModel
        {
            var view = CreateView<T>();
            var window = WrapToWindow(view);
            // Arguments go in before the Loaded hook is attached and before the window opens, so
            // the view model's Loaded command can read them.
            linkArgs(window, args);
            LinkWindowToViewModel(window, view);
            try
            {
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"Open {typeof(T)}");
                _messageDialog.Warning("Error during opening window.");
            }
        }

        public void ShowDialog<T>() where T : IViewModel
        {
            ShowDialog<T>(null);
        }

        /// <summary>
        /// For embedded controls only a ControlViewModel gets arguments and View; the result is
        /// that view model, or null when the DataContext is not one.
        /// </summary>
        public T CreateControl<T>(object args) where T : IViewModel
        {
            var view = CreateControlView<T>();
            linkArgs(view, args);
            return (T)(object)LinkControlToViewModel(view);
        }

        /// <summary>
        /// Modeless and without arguments; control returns to the caller as soon as the window is
        /// shown.
        /// </summary>
        public void Show<T>() where T : IViewModel
        {
            var view = CreateView<T>();
            var window = WrapToWindow(view);
            LinkWindowToViewModel(window, view);
            window.Show();
        }

        public T ShowChild<T>(string title, ChildViewProportion proportion, int sortIndex) where T : IViewModel
        {
            // The panel reuses the control's DataContext, which is returned cast to T; no
            // arguments, CloseView or Loaded hook are linked for child views.
            var view = (UserControl)Activator.CreateInstance(getViewType<T>());
            var childView = CreateChildView(title, proportion, sortIndex);
            childView.InnerContent.Content = view;
            childView.DataContext = view.DataContext;
            return (T)childView.DataContext;
        }

        public IChildView ShowChild(string title, ChildViewProportion proportion, int sortIndex, bool hideTitle = false)
        {
            return CreateChildView(title, proportion, sortIndex, hideTitle);
        }

        /// <summary>
        /// Returns the first ChildView on the canvas whose DataContext type passes the type check
        /// against T, or null when none does.
        /// </summary>
        public IChildView GetChild<T>() where T : IViewModel
        {
            foreach (var element in GetChildViewContainer().Children)
            {
                var child = element as ChildView;
                if (child != null && typeof(T).IsAssignableFrom(child.DataContext.GetType()))
                    return child;
            }
            return null;
        }

        public IList<IChildView> GetChildren()
        {
            IList<IChildView> res = new List<IChildView>();
            foreach (var element in GetChildViewContainer().Children)
            {
                var child = element as IChildView;
                if (child != null)
                {
                    res.Add(child);
                }
            }
            return res;
        }

        /// <summary>
        /// Set as MainWindow before Show, so later windows take it as owner and child views find
        /// the ShellView canvas.
        /// </summary>
        public void ShowMainWindow<T>() where T : IViewModel
        {
            var view = CreateView<T>();
            var window = WrapToWindow(view);
            LinkWindowToViewModel(window, view);
            Application.Current.MainWindow = window;
            window.Show();
        }

        private ChildView CreateChildView(string title, ChildViewProportion proportion, int sortIndex, bool hideTitle = false)
        {
            // Every proportion except Bottom and Side counts as top-horizontal.
            var topHorizontal = proportion != ChildViewProportion.Bottom && proportion != ChildViewProportion.Side;
            var childView = new ChildView(title, proportion, sortIndex, topHorizontal, hideTitle);
            GetChildViewContainer().Children.Add(childView);
            return childView;
        }

        private Canvas GetChildViewContainer()
        {
            // Throws InvalidCastException when the main window is not a ShellView.
            return ((ShellView)Application.Current.MainWindow).Space;
        }

        private ContentControl CreateControlView<T>()
        {
            return Activator.CreateInstance(getViewType<T>()) as ContentControl;
        }

        private object CreateView<T>()
        {
            return Activator.CreateInstance(getViewType<T>());
        }

        private Window WrapToWindow(object view)
        {
            var window = view as Window;
            // A view that is already a Window is used as is; anything else must be a UserControl
            // or the cast throws.
            return window != null ? window : createWindow((UserControl)view);
        }

        private Window createWindow(UserControl view)
        {
            var mainWindow = Application.Current.MainWindow;
            var res = new Window
            {
                Content = view,
                ShowInTaskbar = false,
                ResizeMode = ResizeMode.NoResize,
                DataContext = view.DataContext,
                WindowStyle = WindowStyle.None
            };

            // The control's size is copied only when its Height passes IsNotZero; otherwise the
            // window keeps its default sizing.
            if (view.Height.IsNotZero())
            {
                res.Height = view.Height;
                res.Width = view.Width;
            }

            // Owned windows center on the main window; with no main window the window centers on
            // the screen instead.
            if (mainWindow is Window)
            {
                res.Owner = mainWindow;
                res.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
                res.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            return res;
        }

        private Type getViewType<T>()
        {
            var viewTypes = getViewTypes();
            var viewName = getViewName<T>();
            // First throws InvalidOperationException when no view type has the expected name.
            return viewTypes.First(x => x.Name == viewName);
        }

        private string getViewName<T>()
        {
            // For example EditStudentViewModel becomes EditStudent and then EditStudentView;
            // Replace removes every "ViewModel" in the name, not just a suffix.
            return typeof(T).Name.Replace("ViewModel", "") + "View";
        }

        private void LinkWindowToViewModel(Window window, object view)
        {
            // Only BaseViewModel instances are wired; any other DataContext leaves the window
            // without CloseView or lifecycle hooks.
            var viewModel = window.DataContext as BaseViewModel;
            if (viewModel == null)
                return;

            viewModel.CloseView = window.Close;
            viewModel.View = view;

            // Exceptions from the Loaded and Closed commands are logged and swallowed, so a
            // failing view model does not tear down the window.
            if (viewModel.Loaded is object)
                window.Loaded += (s, a) =>
                {
                    try
                    {
                        viewModel.Loaded.Execute(null);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, $"VM {viewModel.GetType().Name} Loaded");
                    }
                };
            if (viewModel.Closed is object)
                window.Closed += (s, a) =>
                {
                    try
                    {
                        viewModel.Closed.Execute(null);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, $"VM {viewModel.GetType().Name} Closed");
                    }
                };
        }

        private ControlViewModel LinkControlToViewModel(ContentControl control)
        {
            var viewModel = control.DataContext as ControlViewModel;
            if (viewModel == null)
                return null;

            viewModel.View = control;
            return viewModel;
        }

        private void linkArgs(Window window, object args)
        {
            // A null args leaves whatever Arguments the view model already holds untouched.
            if (args == null)
                return;

            var viewModel = window.DataContext as BaseViewModel;
            if (viewModel == null)
                return;

            viewModel.Arguments = args;
        }

        private void linkArgs(ContentControl control, object args)
        {
            if (args == null)
                return;

            var viewModel = control.DataContext as ControlViewModel;
            if (viewModel == null)
                return;

            viewModel.Arguments = args;
        }

        private IList<Type> getViewTypes()
        {
            // The assembly scan runs once; later calls return the cached list.
            if (_viewTypes == null)
                _viewTypes = Assembly.GetExecutingAssembly().GetTypes()
                                  .Where(x => x.IsSubclassOf(typeof(UserControl)) || x.IsSubclassOf(typeof(Window)))
                                  .ToList();
            return _viewTypes;
        }

        public void RefreshMainView()
        {
            if (Application.Current == null)
                return;

            // Queued onto the UI dispatcher so callers on other threads can use it; the redraw
            // happens later, not before this returns.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var shell = (ShellView)Application.Current.MainWindow;
                shell?.Global.InvalidateVisual();
            });
        }

        public void ShutDown()
        {
            // Queued so Shutdown runs on the UI thread after the work already waiting there.
            Application.Current.Dispatcher.InvokeAsync(() => Application.Current.Shutdown());
        }

        public void ShowDialog<T>(object args = null, Action<T> onClose = null, Action<Exception> onError = null) where T : class, IViewModel
        {
            var view = CreateView<T>();
            var window = WrapToWindow(view);
            linkArgs(window, args);
            LinkWindowToViewModel(window, view);
            try
            {
                window.ShowDialog();

                // After the modal loop ends, onClose gets the view itself when it is a T, or the
                // view's DataContext when that is a T; otherwise it is not called.
                if (view is T)
                {
                    onClose?.Invoke(view as T);
                }
                else
                {
                    // 2nd option - a Window view, or a UserControl wrapped in a window
                    var control = view as FrameworkElement;
                    if (control != null && typeof(T).IsInstanceOfType(control.DataContext))
                        onClose?.Invoke(control.DataContext as T);
                }
            }
            catch (Exception ex)
            {
                // Only exceptions raised while the window is shown or in onClose reach here;
                // Loaded and Closed command failures are already caught in their handlers.
                _logger.Error(ex, $"Open {typeof(T)}");
                _messageDialog.Warning("Error during opening window.");
                onError?.Invoke(ex);
            }
        }
    }
}
