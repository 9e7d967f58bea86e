/*
 * Act that announces a cropped session and carries the resulting session; AppReducer hides the
 * cropping tool when it arrives.
 */
using Golf.Bl.Acts;
using Golf.Model.Sessions;
using BrisaVo.App.Acts;

namespace Golf.Acts
{
	public class SessionWasCropped : IAct
	{
		public ISession Session { get; }

		public string Code => Act.SESSION_WAS_CROPPED;

		public SessionWasCropped(ISession session)
		{
			Session = session;
		}

		public override string ToString() => $"{Code} {Session}";
	}
}
