/*
 * Sizes the control to the main window's width and height once at construction, and does not
 * follow later resizing.
 */
using System.Windows;
using System.Windows.Controls;

namespace Golf.Views.BigSizePitcherStatistic;

public partial class BigSizePitcherStatisticView : UserControl
{
	private double mainWindowWidth;
	private double mainWindowHeight;

	public BigSizePitcherStatisticView()
	{
		InitializeComponent();
		var mainWindow = Application.Current.MainWindow;
		mainWindowWidth = mainWindow.Width;
		mainWindowHeight = mainWindow.Height;
		Width = mainWindowWidth;
		Height = mainWindowHeight;
	}
}
