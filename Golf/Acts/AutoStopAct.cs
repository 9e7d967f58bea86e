/*
 * Signal act for an automatic stop; it has the same fields and defaults as the calibration stop
 * act.
 */
using Golf.Bl.Acts;
using BrisaVo.App.Acts;


namespace Golf.Acts
{
	internal struct AutoStopAct : IAct
	{
		public string Code => Act.AUTO_STOP_SIGNAL;

		public bool SaveSession { get; }
		public int DurationInSeconds { get; }

		public AutoStopAct(int durationInSeconds = -1, bool saveSession = true)
		{
			SaveSession = saveSession;
			DurationInSeconds = durationInSeconds;
		}
	}
}
