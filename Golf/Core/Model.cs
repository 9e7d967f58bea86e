/*
 * Contracts for holding content and for moving between views. IContentHolder places a WPF
 * ContentControl and reports whether it is visible. IViewNavigator opens dialogs, windows and
 * child views by view model type, creates controls, lists the child views and shuts the app down.
 */
using System.Windows.Controls;
using Golf.ChildViews;


namespace Golf.Core
{

	public interface IContentHolder
	{
		void Hold(ContentControl control);
		bool IsVisible { get; }

    }

	public interface IViewNavigator
	{
		void ShowDialog<T>(object args) where T : IViewModel;
		void ShowDialog<T>() where T : IViewModel;
		void Show<T>() where T : IViewModel;
		void ShowMainWindow<T>() where T : IViewModel;
		T ShowChild<T>(string title, ChildViewProportion proportion, int sortIndex) where T : IViewModel;
		T CreateControl<T>(object args = null) where T : IViewModel;
		IChildView ShowChild(string title, ChildViewProportion proportion, int sortIndex, bool hideTitle = false);
		IChildView GetChild<T>() where T : IViewModel;
		System.Collections.Generic.IList<IChildView> GetChildren();
		void RefreshMainView();
		void ShutDown();
	}
}
