/*
 * The session player contract. The player loads, records, stops and clears
 * sessions, and keeps a set of named performers that it drives. PrepareToRecord returns a starter
 * that holds the session being recorded and a function that starts recording as a Task, so
 * preparing and starting are separate steps.
 */
using Golf.Bl.Player;
using Golf.Model.Sessions;
using Golf.Bl.Sessions;
using BrisaVo.SDK.Models;
using System;

namespace Golf.Player
{
	public interface ISessionPlayer : IDisposable
	{
		PlayerStatus Status { get; }

		bool IsLive();
		int CurrentFrameNo { get; }
		/// <summary>
		/// The default duration of -1 is the same one the stop acts use.
		/// </summary>
		ISession GetSession(int durationInSecond = -1);
		void LoadSession(ISession data);
		void Stop();

		void Clear();
		ISessionRecordingStarter PrepareToRecord(bool isLive = false, bool isCalibration = false);

		void AddPainter(IPlayerPerformer playerPerformer);
		IPlayerPerformer RemovePainter(string name);
		IPlayerPerformer GetPainter(string name);

	}

	public interface ISessionRecordingStarter
	{
		ISession Session { get; }
		Func<System.Threading.Tasks.Task> StartRecording { get; }
    }
}
