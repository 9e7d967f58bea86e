/*
 * Act that announces the app is closing and carries an Action supplied by the sender.
 */
using Golf.Bl.Acts;
using BrisaVo.App.Acts;
using System;

namespace Golf.Acts
{
	public class AppClosingAct : IAct
	{
		public string Code => Act.APPCLOSING;

		public Action CloseAction { get; }

		public AppClosingAct(Action action)
		{
			CloseAction = action;
		}
	}
}
