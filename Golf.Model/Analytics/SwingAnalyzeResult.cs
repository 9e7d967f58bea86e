/*
 * Holds one analysis outcome, with the status fixed at construction; SwingAnalyzer fills the
 * metric properties only when it returns Ok, so for any other status they keep their default
 * values.
 */
namespace Golf.Model.Analytics
{
    public class SwingAnalyzeResult
    {
        /// <summary>
        /// True when the centre of gravity sat left of the middle at its widest back position; it
        /// decides how every balance percentage is read.
        /// </summary>
        public bool LeftBack { get; set; }
        public double TrueWeight { get; set; }
        public double HitWeightRatio { get; set; }
        public double HitBalance { get; set; }
        public double PreMinRatio { get; set; }
        public double PostMinRatio { get; set; }
        public double BackWeightBalance { get; set; }
        public double FrontWeightBalance { get; set; }
        public double BackTime { get; set; }
        public double FrontTime { get; set; }
        public double SwingTime { get; set; }
        public double SwingCogRangeIn { get; set; }
        public double SwingCogRangeMeter { get; set; }
        public double SwingSpeedFeetSec { get; set; }
        public double SwingSpeedMeterSec { get; set; }
        public double SwingCogAngle { get; set; }

        public SwingAnalyzeStatus Status { get; set; }

        public SwingAnalyzeResult(SwingAnalyzeStatus status)
        {
            Status = status;
        }
    }
}
