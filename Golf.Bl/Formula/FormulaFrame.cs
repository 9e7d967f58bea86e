/*
 * Holds the values that the calculators write for one frame. The list properties start out empty
 * so calculators can add to them, and the point and frame properties stay null until set. Only
 * PressureRight and DispersionIndexRight derive their value from other fields.
 */
using System.Collections.Generic;
using BrisaVo.App.Models;
using BrisaVo.SDK.Models;

namespace Golf.Bl.Formula
{
    /// <summary>
    /// The formula values of one frame. SessionTime is -1 until a calculator sets it; the right-side
    /// pressure is total less left unless a calculator sets it.
    /// </summary>
    public class FormulaFrame : IFormulaFrame
    {
        /// <summary>
        /// Stays null until the setter runs. After that, the stored value wins even if
        /// PressureTotal or PressureLeft change later.
        /// </summary>
        private double? _pressureRight;

        public double SessionTime { get; set; } = -1;
        public PointD Cog { get; set; }
        public PointD CogTrue { get; set; }
        /// <summary>
        /// Like the other lists, this one starts empty rather than null, so calculators can call
        /// Add on it directly.
        /// </summary>
        public List<PointD> ObjectCogs { get; set; } = new List<PointD>();
        public double PressureTotal { get; set; }
        public double PressureLeft { get; set; }

        public double PressureRight
        {
            // With a total of 10 and a left of 4, the unset getter gives 6.
            get => _pressureRight ?? PressureTotal - PressureLeft;
            set => _pressureRight = value;
        }

        /// <summary>
        /// With the left index at 30, DispersionIndexRight is 70. With the left index at 0 and a
        /// combined pressure of 10, it is 100.
        /// </summary>
        public double DispersionIndexLeft { get; set; }

        /// <summary>
        /// The rest of 100 %, or 0 like the left one when the frame carries no pressure.
        /// </summary>
        public double DispersionIndexRight =>
            DispersionIndexLeft == 0 && PressureLeft + PressureRight == 0 ? 0 : 100 - DispersionIndexLeft;

        public double CenterAngle { get; set; }
        public string TypeCenterAngle { get; set; }
        public double LandingAngle { get; set; }
        public double Distance { get; set; }
        public List<PointD> CogsLeft { get; set; } = new List<PointD>();
        public List<PointD> CogsRight { get; set; } = new List<PointD>();
        public double AutoPressureTotal { get; set; }
        public PointD SecondLegStart { get; set; }
        public List<PointD> SecondLegCogsInside { get; set; } = new List<PointD>();
        public PointD FirstLegCog { get; set; }
        public PointD SecondLegCog { get; set; }
        public List<PointD> GravityPoints { get; set; } = new List<PointD>();
        public List<PointD> InsideLegsCenters { get; set; } = new List<PointD>();
        public double LeftAngle { get; set; }
        public double RightAngle { get; set; }
        /// <summary>
        /// These hold references to frames rather than copies of formula values.
        /// </summary>
        public IDataFrame SecondLegMax { get; set; }
        public IDataFrame FirstLegMax { get; set; }
        public string SecondLegLanding { get; set; }
        public double DistanceHeightPercent { get; set; }
        public int CalibrationState { get; set; }
    }
}
