/*
 * Holds the pair of tracked legs for a frame and derives stance measurements from their gravity
 * centers. Distance scales the line between the left and right centers by a per-app grid size and
 * returns whole centimeters or inches. LeftAngle and RightAngle measure lines taken from
 * insideLegsCenters against that same line between the centers.
 */
using System.Collections.Generic;
using System.Linq;
using Golf.Bl.Apps.Stores;
using Golf.DynamicMask.Extensions;
using BrisaVo.App.Models;

namespace Golf.DynamicMask.Objects
{
    public enum LegsState
    {
        NoLegs = 0,
        FirstLeg = 1,
        SecondLeg = 2,
        TwoLegs = 3,
        TooManyObjects = 4
    }

    public enum Units
    {
        Centimeters = 0,
        Inches = 1
    }

    public class LegsHolder
    {
        private const double CENTIMETERS_TO_INCHES = 0.393701;
        /// <summary>
        /// Shared instance with no leg masks or centers set, so Distance on it returns 0.
        /// </summary>
        public static readonly LegsHolder Empty = new LegsHolder(LegsState.NoLegs);

        public List<PointD> gravityPoints = new List<PointD>();
        public int first;
        public int second;
        public FrameObject associatedObjectFirst;
        public FrameObject associatedObjectSecond;
        public LegMask legMask1;
        public LegMask legMask2;
        public List<PointD> insideLegsCenters;
        public PointD leftGravityCenter;
        public PointD rightGravityCenter;
        
        public LegsHolder(LegsState legsState)
        {
            first = second = 0;
        }

        public double Distance(Units units, AppCurrentType appType)
        {
            // Needs at least two gravity points and both centers; otherwise the distance is 0.
            if (this.gravityPoints == null || this.gravityPoints.Count <= 1)
            {
                return 0;
            }

            if (leftGravityCenter is null || rightGravityCenter is null)
            {
                return 0;
            }
            var result = Distance(leftGravityCenter, rightGravityCenter, appType);
            if (units == Units.Inches)
            {
                result *= CENTIMETERS_TO_INCHES;
            }

            // Math.Round uses banker's rounding by default. Pitcher example: centers (0,0) and
            // (10,0) give 10×23.02/10 = 23.02 cm, or about 9.06 inches, so the result is 23 or 9.
            return System.Math.Round(result);
        }

        private double Distance(PointD one, PointD two, AppCurrentType appType)
        {
            // Horizontal scale distance
            double disX;

            // Vertical scale distance
            double disY;

            // Each app type sets a scale per axis, and any other type yields a distance of 0.
            switch (appType)
            {
                case AppCurrentType.PITCHER:
                    disX = 23.02;
                    disY = 15.22;

                    break;

                case AppCurrentType.BATTERS_PUSHUP:
                    disX = 15.08;
                    disY = 15.08;

                    break;

                case AppCurrentType.BATTERS_STANDUP:
                    // Use pitcher grid scalings
                    disX = 23.02;
                    disY = 15.22;

                    break;

                default:
                    return 0;
            }

            // sqrt(dx^2 + dy^2) / 10 to get centimeters (mm/10).
            return System.Math.Sqrt(System.Math.Pow(one.X * disX - two.X * disX, 2) +
                                    System.Math.Pow(one.Y * disY - two.Y * disY, 2)) / 10;
        }

        public double LeftAngle(bool notRotated)
        {
            // Needs exactly four inside centers; the line [1]→[0] is compared against the line
            // from the left to the right gravity center.
            if (this.insideLegsCenters.Count == 4)
            {
                return AngleBetweenTwoLines(this.insideLegsCenters[1], this.insideLegsCenters[0],
                    leftGravityCenter, rightGravityCenter, !notRotated);
            }

            return 0;
        }

        public double RightAngle(bool notRotated)
        {
            if (this.insideLegsCenters.Count == 4)
            {
                // Uses [3]→[2] against the reversed gravity line, from the right center to the
                // left one.
                return AngleBetweenTwoLines(this.insideLegsCenters[3], this.insideLegsCenters[2],
                    rightGravityCenter, leftGravityCenter, !notRotated);
            }

            return 0;
        }

        private double AngleBetweenTwoLines(PointD start, PointD end,
            PointD start2, PointD end2, bool reversed = false)
        {
            PointD line1 = new PointD(end.X - start.X, end.Y - start.Y);
            PointD line2 = new PointD(end2.X - start2.X, end2.Y - start2.Y);
            // A zero-length line makes the cosine NaN. Rounding can push it just past ±1, so it is
            // held within ±1 for Acos.
            double cosine = (line1.X * line2.X + line1.Y * line2.Y) /
                           (System.Math.Sqrt(line1.X * line1.X + line1.Y * line1.Y) *
                            System.Math.Sqrt(line2.X * line2.X + line2.Y * line2.Y));
            cosine = System.Math.Max(-1, System.Math.Min(1, cosine));

            // Negating the cosine turns an angle a into 180 − a. For example, parallel lines give
            // 0 normally and 180 reversed, and perpendicular lines give 90 either way. Passing
            // notRotated as false selects the reversed form.
            if (reversed)
            {
                cosine = -cosine;
            }

            double inDegrees = System.Math.Acos(cosine) * 180 / System.Math.PI;
            return System.Math.Round(inDegrees);
        }
    }
}
