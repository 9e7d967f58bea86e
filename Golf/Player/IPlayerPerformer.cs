/*
 * Contract for a performer that the session player drives frame by frame: it is given a player, a
 * formula pack and a live flag, follows status changes, and draws each frame number with its data
 * frame. Its Name is the key ISessionPlayer uses to get or remove it.
 */
using Golf.Bl.Formula;
using Golf.Bl.Sessions;
using BrisaVo.SDK.Models;
using System;

namespace Golf.Player
{
	public interface IPlayerPerformer : IDisposable
	{
		string Name { get; }

		bool IsActive { get; }
		bool IsDisabled { get; set; }
        void Assign(ISessionPlayer player, IFormulaPack formulaPack, bool isLive);

		void ChangeStatus(PlayerStatus status);
		void Draw(int frameNumber, IDataFrame frame);
	}
}
