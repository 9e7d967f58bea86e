/*
 * Act type built from a mode change act and a validation function that returns bool.
 */
using Golf.Bl.Acts;
using BrisaVo.App.Acts;
using System;

namespace Golf.Acts
{
	class ChangeModeActWithValidation : IAct
	{
		public string Code => "";

		public ChangeModeActWithValidation(ChangeModeAct changeModeAct, Func<bool> validationFunc)
		{

		}
	}
}
