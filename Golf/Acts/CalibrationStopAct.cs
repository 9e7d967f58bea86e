/*
 * Signal act that stops calibration, with a flag for saving the session and a duration.
 */
using Golf.Bl.Acts;
using BrisaVo.App.Acts;


namespace Golf.Acts
{
	internal struct CalibrationStopAct : IAct
	{
		public string Code => Act.CALIBRATION_STOP_SIGNAL;

		public bool SaveSession { get; }
		public int DurationInSeconds { get; }

		/// <summary>
		/// By default the duration is -1, the same default ISessionPlayer.GetSession uses, and the
		/// session is saved.
		/// </summary>
		public CalibrationStopAct(int durationInSeconds = -1, bool saveSession = true)
		{
			SaveSession = saveSession;
			DurationInSeconds = durationInSeconds;
		}
	}
}
