/*
 * Turns one formula frame's pressures into vertical pixel heights for the chart, scaling by the
 * work-area height divided by the Y axis maximum over 100.
 */
namespace Golf.Chart.Balance {

    using System;

    using Golf.Bl.Formula;

    using BrisaVo.App.Extensions;
    
    using BrisaVo.SDK.Devices;

    public class MeasureChartDataCalculator : BalanceChartDataCalculator
    {

        private const double PSI_TO_POUND_FACTOR = 0.36;
        private const double LB_TO_KG = 2.205;

        public MeasureChartDataCalculator(IFormulaPack formulaPack, int productId, bool useCalibrationSession) 
            : base(formulaPack, productId, useCalibrationSession)
        {}
        
        protected override Tuple<double, double> GetY(IFormulaFrame formulaFrame, ChartSizes sizes, int maxAxeY)
        {
            // Values that IsZero reports as zero are replaced by an exact 0.
            var pressureLeft = formulaFrame.PressureLeft.IsZero() ? 0 : formulaFrame.PressureLeft;
            var pressureRight = formulaFrame.PressureRight.IsZero() ? 0 : formulaFrame.PressureRight;

            // This is integer division: maxAxeY 250 gives range 2, so a 230 px work area yields 115
            // px per pressure unit. A maxAxeY under 100 gives range 0, and the double division then
            // gives infinity.
            int range = maxAxeY / 100;
            var rangeHeight = sizes.Work.Height / range;

            return new Tuple<double, double>(
                pressureLeft * rangeHeight, 
                pressureRight * rangeHeight);
        }

        protected override Tuple<double, double > GetYTotalForce(IFormulaFrame formulaFrame, ChartSizes sizes, int maxAxeY)
        {
            var pressureTotal = formulaFrame.PressureTotal.IsZero() ? 0: formulaFrame.PressureTotal;

            // The second value of the total-force pair is always 0.
            var specialPressure = 0;

            int range = maxAxeY / 100;
            var rangeHeight = sizes.Work.Height / range;
            return new Tuple<double, double>(
                    pressureTotal * rangeHeight,
                    specialPressure * rangeHeight);
        }
    }
}
