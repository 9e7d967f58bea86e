/*
 * Contract for a chart: it receives a holder for its controls and the session player and formula
 * pack for its data, and it is told the player status and which frame number to draw.
 */
using Golf.Bl.Formula;
using Golf.Bl.Sessions;
using Golf.Player;
using Golf.Core;
using System;

namespace Golf.Chart
{
	public interface IChart : IDisposable
	{
		void SetupControls(IContentHolder holder);

		void SetupData(ISessionPlayer player, IFormulaPack formulaPack);

		void SetStatus(PlayerStatus status);
		void Draw(int frameNo);
	}
}
