/*
 * Turns total pressure into weight by multiplying it by the area of one sensor element, which is
 * computed once from the device settings.
 */
using BrisaVo.SDK;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;

namespace BrisaVo.App.Calculators
{
    public class WeightCalculator
    {
        private readonly double _frameAreaFactor;
        private readonly TotalPressureCalculator _totalPressureCalculator;

        public WeightCalculator(DeviceSettings settings)
        {
            _frameAreaFactor = CalcFrameAreaFactor(settings);
            _totalPressureCalculator = new TotalPressureCalculator();
        }

        /// <summary>
        /// Needs a non-null mask, because TotalPressureCalculator reads it directly.
        /// </summary>
        public double Calc(IDataFrame frame, FrameMask mask)
        {
            _totalPressureCalculator.Calc(frame, mask, out var pressure);
            return Calc(pressure);
        }

        public double Calc(double totalPressure)
        {
            return totalPressure * _frameAreaFactor;
        }

        /// <summary>
        /// Element area is physical size divided by cell count on each axis. A 100 by 50 device
        /// with 50 by 25 cells gives 2 by 2 elements, a factor of 4.
        /// </summary>
        private double CalcFrameAreaFactor(DeviceSettings settings)
        {
            var physSize = settings.DevicePhysSize;
            var size = settings.DeviceSize;
            var elemSize = new RealSize(
                physSize.Width / size.Width,
                physSize.Height / size.Height
            );

            return elemSize.Height * elemSize.Width;
        }
    }
}
