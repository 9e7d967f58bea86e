/*
 * Result record produced for one frame by the formula computations. It holds session time, centres
 * of gravity, left and right pressures, angles, distance, leg points and whole data frames for the
 * leg maxima. Every member except DispersionIndexRight has a setter, so any holder of this
 * interface can overwrite computed values.
 */
using System.Collections.Generic;
using _Models_ = BrisaVo.App.Models;
using BrisaVo.SDK.Models;

namespace Golf.Bl.Formula
{
    public interface IFormulaFrame
    {
        double SessionTime { get; set; }

        _Models_.PointD Cog { get; set; }
        _Models_.PointD CogTrue { get; set; }
        List<_Models_.PointD> ObjectCogs { get; set; }
        double PressureTotal { get; set; }
        double PressureLeft { get; set; }
        double PressureRight { get; set; }
        double DispersionIndexLeft { get; set; }
        /// <summary>
        /// Unlike DispersionIndexLeft, this member exposes only a getter, so callers using this
        /// interface can read it but not assign it.
        /// </summary>
        double DispersionIndexRight { get; }

        double CenterAngle { get; set; }
        string TypeCenterAngle { get; set; }
        double LandingAngle { get; set; }
        double Distance { get; set; }

        List<_Models_.PointD> CogsLeft { get; set; }
        List<_Models_.PointD> CogsRight { get; set; }

        double AutoPressureTotal { get; set; }

        _Models_.PointD SecondLegStart { get; set; }

        List<_Models_.PointD> SecondLegCogsInside { get; set; }

        _Models_.PointD FirstLegCog { get; set; }

        _Models_.PointD SecondLegCog { get; set; }

        List<_Models_.PointD> GravityPoints { get; set; }

        List<_Models_.PointD> InsideLegsCenters { get; set; }

        double LeftAngle { get; set; }

        double RightAngle { get; set; }

        /// <summary>
        /// Holds a whole IDataFrame rather than a single number, so callers can read any field of
        /// that frame.
        /// </summary>
        IDataFrame SecondLegMax { get; set; }

        IDataFrame FirstLegMax { get; set; }

        string SecondLegLanding { get; set; }

        double DistanceHeightPercent { get; set; }

        /// <summary>
        /// This is typed as int, not as the CalibrationState enum, so converting between the two
        /// needs an explicit cast.
        /// </summary>
        int CalibrationState { get; set; }
    }
}
