/*
 * Chooses the formula calculators for the current app type, lazily through an iterator. Balance
 * adds an automatic total calculator after the leg tracker, using the Pitcher6Devices variants
 * when the inherited _session reports IsNewPitcher. Dynamic and Maximal omit that calculator, and
 * any other type yields none.
 */
using Golf.Bl.Apps.Stores;
using Golf.Bl.Formula;
using Golf.Bl.Formula.Calculators;
using Golf.Model.Sessions;
using BrisaVo.App.Masks;
using System.Collections.Generic;

namespace Golf.DynamicMask
{
    public class DynamicFormulaPack : FormulaPack
    {
        private AppCurrentType _appType;

        public DynamicFormulaPack(AppCurrentType  appType)
        {
            _appType = appType;
        }

        protected override IEnumerable<IFormulaCalculator> InitCalculators(IList<DrawnMask> masks)
        {
            switch(_appType)
            {
                case AppCurrentType.Balance:
                    // _session is read when enumeration reaches this point, not when the pack is
                    // built, and the lambdas below read it again each time they are invoked.
                    if (_session.IsNewPitcher)
                    {
                        yield return new SessionTimeFormulaCalculator();
                        yield return new TotalPressureDynamicDemoFormulaCalculatorPitcher6Devices(() => _session);
                        yield return new AutoTotalPressureLegs();

                        // This calculator and AutoTotalPressureLegs both set AutoPressureTotal,
                        // PressureLeft and PressureTotal on the formula frame.
                        yield return new AutoTotalPressureFormulaCalculatorPitcher6Devices(() => _session);
                        yield return new DispersionIndexFormulaCalculator();
                    }
                    else
                    {
                        yield return new SessionTimeFormulaCalculator();
                        yield return new TotalPressureDynamicDemoFormulaCalculator(() => _session);
                        yield return new AutoTotalPressureLegs();

                        yield return new AutoTotalPressureFormulaCalculator(() => _session);
                        yield return new DispersionIndexFormulaCalculator();
                    }
                    break;
                case AppCurrentType.Dynamic:
                case AppCurrentType.Maximal:
                    yield return new SessionTimeFormulaCalculator();
                    yield return new TotalPressureDynamicDemoFormulaCalculator(() => _session);
                    yield return new AutoTotalPressureLegs();

                    yield return new DispersionIndexFormulaCalculator();
                    break;
            }
        }
    }
}
