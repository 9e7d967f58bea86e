/*
 * Act that carries the new list of balance targets; the list is passed by reference, not copied,
 * so later edits to it show through.
 */
using Golf.Bl.Acts;
using Golf.Model;
using BrisaVo.App.Acts;
using System.Collections.Generic;

namespace Golf.Acts
{
	internal struct BalanceTargetsWereChangedAct : IAct
	{
		public string Code => Act.CHART_BALANCE_TARGET_WERE_CHANGED;

		public List<BalanceTarget> BalanceTargets { get; set; }
		public BalanceTargetsWereChangedAct(List<BalanceTarget> balanceTargets)
		{
			BalanceTargets = balanceTargets;
		}
	}
}
