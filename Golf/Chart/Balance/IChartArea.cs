/*
 * Contract for one balance chart area that draws a frame, follows the player status, sets its
 * visible duration and applies the scale and chart-type commands.
 */
using Golf.Bl.Sessions;
using System;

namespace Golf.Chart.Balance
{
	public interface IChartArea : IDisposable
	{
		void Draw(int frameNo);

		void SetStatus(PlayerStatus status);
		void SetVisibleDuration(double duration);

		void ChangeScaleY(Acts.ChartChangeScaleYCommand act);
		void ChangeTypeChart(Acts.ChartChangeTypeChartCommand act);
	}
}
