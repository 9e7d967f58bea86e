/*
 * Reads the session from the view arguments, runs a formula pack over it, and formats the angle,
 * distance, height and landing results into four bindable strings. It then starts a five-second
 * dispatcher timer that closes the view. If formatting throws, the error goes to the message
 * dialog and the auto-close timer is never started.
 */
using System;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Formula;
using Golf.Core;
using Golf.DynamicMask;
using Golf.Model.Analytics;
using Golf.Model.Sessions;
using Golf.Tools.MessageDialogView;
using BrisaVo.App;
using System.Windows.Threading;
using Audio.Library;

namespace Golf.Views.BigSizePitcherStatistic;

public class BigSizePitcherStatisticViewModel : BaseViewModel
{
	private readonly ISwingAnalyzer swingAnalyzer;
	private readonly IMessageDialog messageDialog;

	public string val1 = "OZQDD{";

	public string val2 = ".UT^_{B}U";

	public string val3 = "4B~|~}@}}";

	public string val4 = "4B~|~}@}@}}";
	
	public BigSizePitcherStatisticViewModel()
	{
		swingAnalyzer = Di.Get<ISwingAnalyzer>();
		messageDialog = Di.Get<IMessageDialog>();

		Loaded = new Command(OnLoaded);
	}

	public string Val1
	{
		get => val1;
		set => SetProperty(ref val1, value);
	}
	
	public string Val2
	{
		get => val2;
		set => SetProperty(ref val2, value);
	}

	public string Val3
	{
		get => val3;
		set => SetProperty(ref val3, value);
	}

	public string Val4
	{
		get => val4;
		set => SetProperty(ref val4, value);
	}

	private void OnLoaded()
	{
		// The cast sits outside the try, so a wrong or missing argument type is not routed to the
		// message dialog.
		var args = (BigSizePitcherStatisticArgs)Arguments;
		
		try
		{
			ShowMessage(args.Session);
			
			AutoClose();
		}
		catch (Exception e)
		{
			messageDialog.Error(e);
		}
	}

	private void AutoClose()
	{
		var timer = new DispatcherTimer
		{
			Interval = TimeSpan.FromSeconds(5)
		};
		timer.Tick += Timer_Tick;
		timer.Start();
	}
	
	private void Timer_Tick(object sender, EventArgs e)
	{
		var timer = (DispatcherTimer)sender;
		timer.Stop();
		// Stopping and unsubscribing makes CloseView run only once for this timer.
		timer.Tick -= Timer_Tick;
		
		CloseView.Invoke();
	}
	
        private void ShowMessage(ISession session)
        {
            IFormulaPack formulaPack = new DynamicFormulaPack(Di.Get<IAppCurrent>().Type);
            formulaPack.Init(session);
            formulaPack.Calc(0);
            var values = formulaPack.GetSessionValues();
            // Rounds the angle and drops its sign, so direction shows only through angleType.
            var centerAngle = Math.Abs(Math.Round(values.CenterAngle));
            var landingAngle = values.LandingAngle;
            var distance = Math.Round(values.Distance);

            var height = values.DistanceHeightPercent;

            var landing = values.SecondLegLanding;   

            var angleType = values.TypeCenterAngle;

            Val1 = $"{angleType} {centerAngle}°";
            Val2 = $"{Math.Round(landingAngle)}°";
            // Splits distance into feet and inches (30 gives 2' 6") and truncates the height
            // fraction to a whole percent (0.456 gives 45 %).
            Val3 = $"{(int)distance / 12}' {(int)distance % 12}\" {(int)(height * 100)} %";
            Val4 = landing;
        }
}
