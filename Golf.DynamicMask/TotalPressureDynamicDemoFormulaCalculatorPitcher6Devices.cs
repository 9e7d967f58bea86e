/*
 * Turns each raw pressure frame into metrics for a pitching stride across two boards, and writes
 * them into the target's FormulaFrame. Calc drives the flow: GetFrameObjects splits the frame into
 * pressure blobs, the centre helpers weight points by pressure, UpdateLegs decides which blob is
 * the first foot and which the second, and FindPoints records heel and toe points once. UpdateLegs
 * keeps its foot masks in a static list, so every instance shares that tracking. FindPoints keeps
 * its results per instance and sets each one once, so it must run on every frame in order for the
 * first-leg history to exist before the second foot lands.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Formula;
using Golf.DynamicMask.Objects;
using Golf.Model.Configs;
using Golf.Model.Sessions;
using Golf.Repo.Students;
using BrisaVo.App;
using BrisaVo.App.Models;
using BrisaVo.Graph;
using BrisaVo.Graph.Extensions;
using BrisaVo.SDK.Models;

namespace Golf.DynamicMask
{
    /// <summary>
    /// This class represents the Total Pressure Dynamic Demo Formula Calculator for Pitcher
    /// </summary>
    public class TotalPressureDynamicDemoFormulaCalculatorPitcher6Devices : IFormulaCalculator
    {
        #region Fields
        /// <summary>
        /// Count of frames stepped back from the second foot's first touch to find a frame where
        /// the back foot is still fully loaded. Where the first-leg history holds fewer frames, the
        /// lookup takes the earliest one.
        /// </summary>
        private const int FRAMES_BACK_TO_FULL_LEG = 80;

        /// <summary>
        /// Static and shared by all instances. An empty list makes the next frame with objects seed
        /// new masks, and a frame with no objects clears the list.
        /// </summary>
        private static List<LegMask> _previousLegState = new List<LegMask>();
        /// <summary>
        /// First-leg objects, one for each frame that has a first leg, gathered only while
        /// _firstLegHeelCenter is null. FindPoints reverses the list, reads one entry from it and
        /// then empties it.
        /// </summary>
        private readonly List<FrameObject> _firstLegHistory = new List<FrameObject>();
        /// <summary>
        /// Set once from the history by FindPoints and never reassigned in this class. After that,
        /// the history stops growing and the lookup does not run again.
        /// </summary>
        private PointD _firstLegHeelCenter;
        /// <summary>
        /// Recomputed on each frame while the heel centre is still null. It is null on frames
        /// without a second-foot object.
        /// </summary>
        private PointD _secondLegFirstTouchPoint;
        private readonly Func<ISession> _sessionFunc;
        /// <summary>
        /// Two horizontal sub-centres of the second foot, captured once. Null until then, and while
        /// it is null Calc writes none of the second-leg values.
        /// </summary>
        private List<PointD> _secondLegCentersInside;
        /// <summary>
        /// The sub-centre with the larger X, paired with _secondLegToeCenter, which has the smaller
        /// X.
        /// </summary>
        private PointD _secondLegHeelCenter;
        private PointD _secondLegToeCenter;
        private readonly IAppCurrent _app;
        private IStudentRepository _repository;

        #endregion

        /// <summary>
        /// Both services are resolved from Di here, so they must be registered before the
        /// calculator is built.
        /// </summary>
        public TotalPressureDynamicDemoFormulaCalculatorPitcher6Devices(Func<ISession> sessionFunc) 
            : base()
        {
            _sessionFunc = sessionFunc;
            _app = Di.Get<IAppCurrent>();
            _repository = Di.Get<IStudentRepository>();
        }

        #region Properties

        /// <summary>
        /// Captured in FindPoints at the same moment as the inside centres, then turned into a
        /// string by Calc on every frame.
        /// </summary>
        public LegLanding SecondLegLanding { get; set; }

        #endregion

        /// <summary>
        /// Example: a blob whose leftmost column is 62 counts as leg 2, and one starting at column
        /// 63 counts as leg 1.
        /// </summary>
        private static bool IsOnSecondBoard(FrameObject f)
        {
            return f.minX < 63;
        }

        /// <summary>
        /// The Total Pressure Dynamic Demo formula calculator object
        /// </summary>
        /// <param name="target"></param>
        public void Calc(FormulaCalcTarget target)
        {
            var dataFrame = target.Frame;
            // Returns an empty list when the frame is null, so every later step sees zero objects.
            var objects = GetFrameObjects(dataFrame);

            // Find & update COG in formulaFrame
            target.FormulaFrame.Cog = CalculateMiddlePoint(objects);
            // Unlike Cog, this accepts any number of blobs, and it is null only when the summed
            // pressure is not positive.
            target.FormulaFrame.CogTrue = CalculateMiddlePointTrue(objects);

            // Find & update all in OBJECT COGs in formulaFrame
            target.FormulaFrame.ObjectCogs = CalculateListMiddlePoint(objects);

            // Must run before FindPoints, which reads the masks and the associated objects it
            // returns.
            var legs = UpdateLegs(objects);

            // FIND INFO ABOUT LEGS
            legs.gravityPoints = GetCenterOfGravityPoints(objects);
            legs.insideLegsCenters = GetInsideLegsCenter(objects);

            target.FormulaFrame.GravityPoints = legs.gravityPoints;
            target.FormulaFrame.InsideLegsCenters = legs.insideLegsCenters;

            // The same centres computed again. Only with exactly two blobs are they stored as left
            // and right, in the order FindObjects produced them.
            var gravityPoints = GetCenterOfGravityPoints(objects);

            if (gravityPoints.Count == 2)
            {
                legs.leftGravityCenter = gravityPoints[0];
                legs.rightGravityCenter = gravityPoints[1];
            }

            target.FormulaFrame.Distance = legs.Distance(Units.Inches, _app.Type);
            
            var student = _repository.Get(s => s.Id == GolfConfig.App.CurrentStudentId);
            // The student's IsLeft value picks the sign rules for the landing angle and the center
            // angle below.
            bool isRightLegCurrent = student.IsLeft;

            // Updates the instance state that every branch below reads, so it must come before
            // them.
            FindPoints(legs, dataFrame);

            target.FormulaFrame.SecondLegLanding = SecondLegLanding.ToString();

            // Null until FindPoints has found the heel centre.
            target.FormulaFrame.FirstLegCog = _firstLegHeelCenter;

            if (_secondLegCentersInside != null)
            {
                target.FormulaFrame.SecondLegStart = _secondLegCentersInside[1].Clone();

                // FindPoints stores centres only when index 1 has X < 64. So this return fires
                // only for 63 < X < 64, for example X = 63.5, and then it fires on every later
                // frame. In that case the base distance stays, and no landing or center angle is
                // written.
                if (_secondLegCentersInside[1].X > 63) return;

                target.FormulaFrame.Distance = CalculateDistancePitcherBoard6Devices();

                // A height of 0 gives a ratio of 0 instead of a division. Example: distance 48.39
                // and height 72 give about 0.672, a fraction and not a percentage.
                if (_repository.Get(s => s.Id == GolfConfig.App.CurrentStudentId).Height == 0)
                {
                    target.FormulaFrame.DistanceHeightPercent = 0;
                }
                else
                {
                    target.FormulaFrame.DistanceHeightPercent = target.FormulaFrame.Distance /
                        _repository.Get(s => s.Id == GolfConfig.App.CurrentStudentId).Height;
                }

                target.FormulaFrame.SecondLegCogsInside = _secondLegCentersInside.Select(p => p.Clone()).ToList();

                // Always between 0 and 90 degrees. The branches below only choose its sign.
                var secondLegLandingAngle = CalculateLandingAngle(_secondLegHeelCenter, _secondLegToeCenter);

                //if second leg is right leg
                if (isRightLegCurrent)
                {
                    // Example: heel (40,10) and toe (30,20) give 45 degrees. That is +45 when the
                    // flag is true and -45 when it is false.
                    if (_secondLegHeelCenter.Y < _secondLegToeCenter.Y)
                        target.FormulaFrame.LandingAngle = secondLegLandingAngle;
                    else
                        target.FormulaFrame.LandingAngle = -secondLegLandingAngle;
                }
                else
                {
                    if (_secondLegHeelCenter.Y < _secondLegToeCenter.Y)
                        target.FormulaFrame.LandingAngle = -secondLegLandingAngle;
                    else
                        target.FormulaFrame.LandingAngle = secondLegLandingAngle;
                }
            }

            if (_secondLegHeelCenter != null && _firstLegHeelCenter != null)
            {
                target.FormulaFrame.SecondLegCog = _secondLegHeelCenter;

                var firstCogPoint = _firstLegHeelCenter;
                var secondCogPoint = _secondLegHeelCenter;

                // in RightLeg mode for right-handed player determine whether player
                // pivot his center of gravity on his front foot or not
                target.FormulaFrame.CenterAngle = CalculateCenterAngle(firstCogPoint, secondCogPoint);

                // Equal Y values give "OPEN" in this branch and "CLOSED" in the other.
                if (isRightLegCurrent)
                {
                    if (firstCogPoint.Y < secondCogPoint.Y)
                        target.FormulaFrame.TypeCenterAngle = "CLOSED";
                    else
                        target.FormulaFrame.TypeCenterAngle = "OPEN";
                }
                else
                {
                    if (firstCogPoint.Y >= secondCogPoint.Y)
                        target.FormulaFrame.TypeCenterAngle = "CLOSED";
                    else
                        target.FormulaFrame.TypeCenterAngle = "OPEN";
                }
            }
        }

        /// <summary>
        /// Calculates a middle point for two foot patches
        /// </summary>
        /// <param name="objects"></param>
        public static PointD CalculateMiddlePoint(List<FrameObject> objects)
        {
            // Any count other than two gives null. The sums are ints and only the final division
            // is done in double. Example: points (10,4) with pressure 1 and (20,8) with pressure
            // 3, with fullPressure totalling 4, give (17.5, 7).
            if (objects.Count != 2) return null;

            var sumPressure = 0;
            var sumX = 0;
            var sumY = 0;

            foreach (var frameObject in objects)
            {
                sumPressure += frameObject.fullPressure;
                foreach (var point in frameObject.points.Values)
                {
                    sumX += point.X * point.Pressure;
                    sumY += point.Y * point.Pressure;
                }
            }

            var x = (double)sumX / sumPressure;
            var y = (double)sumY / sumPressure;
            return new PointD(x, y);
        }

        public static PointD CalculateMiddlePointTrue(List<FrameObject> objects)
        {

            // No count check here. An empty list, or one with zero total pressure, falls through
            // to null.
            var sumPressure = 0;
            var sumX = 0;
            var sumY = 0;

            foreach (var frameObject in objects)
            {
                sumPressure += frameObject.fullPressure;
                foreach (var point in frameObject.points.Values)
                {
                    sumX += point.X * point.Pressure;
                    sumY += point.Y * point.Pressure;
                }
            }

            PointD returnPoint;

            if (sumPressure > 0)
            {
                var x = (double)sumX / sumPressure;
                var y = (double)sumY / sumPressure;
                returnPoint = new PointD(x, y);
            }
            else
            {
                returnPoint = null;
            }

            return returnPoint;
        }

        
        public static List<PointD> CalculateListMiddlePoint(List<FrameObject> objects)
        {
            var result = new List<PointD>();
            // If the "trashhold" setting is missing or not an integer, the threshold is -1, so
            // every point with pressure 0 or more counts.
            if (!int.TryParse(ConfigurationManager.AppSettings["trashhold"], out var threshold)) 
                threshold = -1;
            var counter = 0;
            foreach (var frameObject in objects)
            {
                var sumX = 0;
                var sumY = 0;
                var sumPressure = 0;
                foreach (var point in frameObject.points.Values)
                {
                    if (point.Pressure > threshold)
                    {
                        sumX += point.X * point.Pressure;
                        sumY += point.Y * point.Pressure;
                        sumPressure += point.Pressure;
                    }
                }

                // When no point passes the threshold, the entry becomes (-1,-1). The list then
                // still holds one entry per blob, in blob order.
                if (sumPressure > 0)
                {
                    result.Add(new PointD((double) sumX / sumPressure, (double) sumY / sumPressure));
                }
                else
                {
                    result.Add(new PointD(-1, -1));
                }
                counter++;
            }
            return result;
        }

        private IDataFrame UpdateFrame(IDataFrame frame)
        {
            int? rotationDegree = _sessionFunc?.Invoke()?.Device?.SettingsPack?.DrawPrefs2D?.RotateDegree;
            bool? flip = _sessionFunc?.Invoke()?.Device?.SettingsPack?.DrawPrefs2D?.Flip;

            Frame frame1 = new Frame(frame.Size, frame.TimeStamp, frame.GainDelay);

            if (rotationDegree.HasValue && rotationDegree.Value == 180)
            {
                if (flip.HasValue && flip.Value == false)
                {
                    //rotate
                    for (int x = 0; x < frame.Width; x++)
                        for (int y = 0; y < frame.Height; y++)
                            frame1.Set(x, y, frame.Get(frame.Width - x - 1, frame.Height - y - 1));
                }
                else
                {
                    //rotate and flip
                    for (int x = 0; x < frame.Width; x++)
                        for (int y = 0; y < frame.Height; y++)
                            frame1.Set(x, y, frame.Get(x, frame.Height - y - 1));
                }
            }
            else
            if (flip.HasValue && flip.Value == false)
            {
                //copy
                for (int x = 0; x < frame.Width; x++)
                    for (int y = 0; y < frame.Height; y++)
                        frame1.Set(x, y, frame.Get(x, y));
            }
            else
            {
                // flip
                for (int x = 0; x < frame.Width; x++)
                    for (int y = 0; y < frame.Height; y++)
                        frame1.Set(x, y, frame.Get(frame.Width - x - 1, y));
            }
            return frame1;
        }

        private void FindPoints(LegsHolder legs, IDataFrame frame)
        {
            // So we need to gather all frames for FRAMES_BACK_TO_FULL_LEG count. After that we start take these frames in revere order and check
            // whet frame has 2 not connected items on the board
            if (_firstLegHeelCenter == null)
            {
                // Null on frames without a second-foot object. In that case the lookup waits for a
                // later frame.
                _secondLegFirstTouchPoint = legs.associatedObjectSecond?.CalculateObjectGravity();

                // This runs on the first frame in which the second foot appears and some back-foot
                // history exists. Otherwise, the heel centre stays null and the next frame tries
                // again.
                if (_secondLegFirstTouchPoint != null && _firstLegHistory.Count > 0)
                {
                    // After reversing, index 0 is the newest frame. Index 80 is therefore the 81st
                    // most recent back-foot frame; with fewer frames the earliest one is taken.
                    _firstLegHistory.Reverse();
                    PointD firstCenter;

                    // Example: with 30 stored frames the index is 29, the oldest one; with 200 it
                    // is 80. The chosen object must yield at least two vertical sub-centres,
                    // because indexes 0 and 1 are read.
                    var subCenters = _firstLegHistory[Math.Min(FRAMES_BACK_TO_FULL_LEG, _firstLegHistory.Count - 1)].CalculateObjectsGravityVertical().Select(p => new PointD(p.X, p.Y)).ToList();
                    var student = _repository.Get(s => s.Id == GolfConfig.App.CurrentStudentId);
                    var isRightLegCurrent = student.IsLeft;

                    // When the flag is true the sub-centre with the smaller Y is taken, otherwise
                    // the one with the larger Y. With equal Y values, index 1 is taken when the
                    // flag is true and index 0 when it is false.
                    if (isRightLegCurrent)
                    {
                        if (subCenters[0].Y < subCenters[1].Y) firstCenter = subCenters[0];
                        else firstCenter = subCenters[1];
                    }
                    else
                    {
                        if (subCenters[0].Y < subCenters[1].Y) firstCenter = subCenters[1];
                        else firstCenter = subCenters[0];
                    }

                    _firstLegHeelCenter = firstCenter;
                    

                    _firstLegHistory.Clear();
                }
            }
            
            // Post process of inside leg centers
            if (legs.associatedObjectSecond != null && legs.legMask2.IsMaxPressure && _secondLegCentersInside == null)
            {
                // Indexes 0 and 1 are read, so the second object must yield at least two
                // horizontal sub-centres.
                var subCenters = legs.associatedObjectSecond.CalculateObjectsGravityHorizontal().Select(p => new PointD(p.X, p.Y)).ToList();

                // When index 1 lies at X ≥ 64, nothing is stored and the check repeats on the next
                // qualifying frame.
                if (subCenters[1].X < 64)
                {
                    // get cog objects and convert to list of points

                    _secondLegCentersInside = subCenters;

                    // Heel gets the larger X and toe the smaller. When both X values are equal,
                    // index 0 becomes the heel.
                    if (_secondLegCentersInside[0].X >= _secondLegCentersInside[1].X)
                    {
                        _secondLegHeelCenter = _secondLegCentersInside[0];
                        _secondLegToeCenter = _secondLegCentersInside[1];
                    }
                    else
                    {
                        _secondLegToeCenter = _secondLegCentersInside[0];
                        _secondLegHeelCenter = _secondLegCentersInside[1];
                    }
                    SecondLegLanding = legs.legMask2.Landing;
                }
            }
            if (legs.associatedObjectFirst != null && _firstLegHeelCenter == null)
            {
                // Update objects to have frame data
                legs.associatedObjectFirst.Frame = frame;
                // This comes after the lookup above, so the current frame's first-leg object is
                // never part of the lookup made on that same frame.
                _firstLegHistory.Add(legs.associatedObjectFirst);
            }
        }

        private double CalculateDistancePitcherBoard()
        {
            var cog = new Point<double>(_secondLegCentersInside[1].X, _secondLegCentersInside[1].Y);
            var denormCog = PointDistance(cog, new Point<double>(40, cog.Y));
            var denormalizedCOG = denormCog * 0.8984375;
            var csvPitcherPlateDistance = 36.390625;
            return csvPitcherPlateDistance + denormalizedCOG + 2.0;
        }
        private double CalculateDistancePitcherBoard6Devices()
        {
            var cog = new Point<double>(_secondLegCentersInside[1].X, _secondLegCentersInside[1].Y);
            // Both points share the same Y, so this reduces to |X − 63|. Example: X = 50 gives 13
            // × 0.72244 + 39 = 48.39172.
            var denormCog = PointDistance(cog, new Point<double>(63, cog.Y));
            var denormalizedCOG = denormCog * 0.72244;
            double csvPitcherPlateDistance = 39;
            return csvPitcherPlateDistance + denormalizedCOG;
        }

        private double PointDistance(Point<double> one, Point<double> two)
        {
            // Plain Euclidean distance between the two points.
            return Math.Sqrt(Math.Pow(one.X - two.X, 2) + Math.Pow(one.Y - two.Y, 2));
        }

        public static double CalculateAngle(PointD point, PointD secondPoint)
        {
            // This reduces to point.Y − secondPoint.Y, so the 32.0 terms cancel. Example: (0,0) to
            // (1,1) gives Atan2(−1, 1) = −45°, and the negation returns 45. The result lies in
            // (−180, 180].
            var height = 32.0 - secondPoint.Y - (32.0 - point.Y);
            var width = secondPoint.X - point.X;
            return -(Math.Atan2(height, width) * 180) / Math.PI;
        }

        public double CalculateLandingAngle(PointD firstPoint, PointD secondPoint)
        {
            // Absolute differences keep Atan2 in the first quadrant, so the result is 0 to 90
            // degrees. Equal points give 0.
            var height = Math.Abs(firstPoint.Y - secondPoint.Y);
            var width = Math.Abs(firstPoint.X - secondPoint.X);

            return (Math.Atan2(height, width) * 180) / Math.PI;
        }

        public double CalculateCenterAngle(PointD firstPoint, PointD secondPoint)
        {
            // Same formula as CalculateLandingAngle, giving 0 to 90 degrees. Calc picks CLOSED or
            // OPEN separately from the Y order.
            var height = Math.Abs(firstPoint.Y - secondPoint.Y);
            var width = Math.Abs(firstPoint.X - secondPoint.X);

            return (Math.Atan2(height, width) * 180) / Math.PI;
        }

        /// <summary>
        /// Matches this frame's blobs against the masks kept from the previous frame and numbers
        /// each blob 1 or 2. It returns a holder with a state, plus the associated objects and
        /// masks for one or two legs. More than two blobs returns TooManyObjects and leaves the
        /// stored masks untouched.
        /// </summary>
        public static LegsHolder UpdateLegs(List<FrameObject> objects)
        {
            LegsState state = LegsState.NoLegs;

            if (objects.Count == 0)
            {
                _previousLegState.Clear();
                return LegsHolder.Empty;
            }

            if (objects.Count > 2)
            {
                return new LegsHolder(LegsState.TooManyObjects);
            }
            // First frame after an empty state: each blob is numbered by its board alone, so both
            // can get the same number. This path returns a NoLegs holder with no objects.
            if (objects.Count > 0 && _previousLegState.Count == 0)
            {
                foreach (var item in objects)
                {
                    var legNumber = IsOnSecondBoard(item) ? 2 : 1;
                    var mask = new LegMask(item, legNumber);
                    _previousLegState.Add(mask);
                }
            }
            else
            {
                if (objects.Count <= 2)
                {
                    var tempMaskList = new List<LegMask>();
                    // Each blob takes the first stored mask that Match accepts. That mask is
                    // updated and then removed from the old list, so it cannot serve a second
                    // blob.
                    foreach (var item in objects)
                    {
                        LegMask found = null;
                        foreach (var mask in _previousLegState)
                        {
                            if (mask.Match(item))
                            {
                                found = mask;
                                mask.UpdatePitcher6Devices(item);
                                tempMaskList.Add(mask);
                                break;
                            }
                        }

                        if (found == null)
                        {
                            int number;
                            if (tempMaskList.Count == 0)
                            {
                                // An unmatched blob is numbered by board only if no blob has been
                                // placed yet. Otherwise it takes the opposite of the first placed
                                // blob's number, for example 2 when that one is 1.
                                number = IsOnSecondBoard(item) ? 2 : 1;
                            }
                            else
                            {
                                number = tempMaskList[0].number == 1 ? 2 : 1;
                            }
                            tempMaskList.Add(new LegMask(item, number));
                        }
                        else
                        {
                            _previousLegState.Remove(found);
                        }
                    }

                    if (_previousLegState.Count > 0)
                    {
                        if ((_previousLegState.Count + tempMaskList.Count) <= objects.Count)
                        {
                            state = (LegsState)_previousLegState[0].number;
                            tempMaskList.Add(_previousLegState[0]);
                        }
                    }
                    // The new list holds one mask per blob, in blob order. Stored masks that
                    // matched nothing this frame are dropped.
                    _previousLegState = tempMaskList;

                    if (tempMaskList.Count == 1 && state == LegsState.NoLegs)
                    {
                        // The mask number is cast to LegsState by its numeric value. Only the
                        // FirstLeg and SecondLeg results return early with their object and mask.
                        state = (LegsState)tempMaskList[0].number;

                        switch (state)
                        {
                            case LegsState.FirstLeg:
                                return new LegsHolder(state) { associatedObjectFirst = tempMaskList[0].currentObject, legMask1 = tempMaskList[0] };
                            case LegsState.SecondLeg:
                                return new LegsHolder(state) { associatedObjectSecond = tempMaskList[0].currentObject, legMask2 = tempMaskList[0] };
                        }
                    }
                    else
                    {
                        state = LegsState.TwoLegs;
                    }
                }
                else
                {
                    state = LegsState.TooManyObjects;
                }
            }

            if (state == LegsState.TwoLegs)
            {
                //find right leg
                int firstLeg = _previousLegState.FindIndex(c => c.number == 1);
                // Both masks can carry the same number, since seeding numbers each blob by its
                // board. If neither is 1, the holder has no objects.
                if (firstLeg == -1) return new LegsHolder(state);

                // The mask list is in blob order, so firstLeg also indexes objects. Example:
                // pressures 1 and 2 give (int)33.3 = 33 for the first leg and 67 for the second,
                // so the two shares always add up to 100.
                var firstPercent = (int)(100f * objects[firstLeg].fullPressure / objects.Sum(o => o.fullPressure));

                //find legs
                return new LegsHolder(state)
                {
                    first = firstPercent,
                    second = 100 - firstPercent,
                    associatedObjectFirst = objects[firstLeg],
                    associatedObjectSecond = objects.Find(o => (o != objects[firstLeg])),
                    legMask1 = _previousLegState[firstLeg],
                    legMask2 = _previousLegState[(firstLeg == 0 ? 1 : 0)]
                };
            }
            return new LegsHolder(state);
        }

        private static List<FrameObject> GetFrameObjects(IDataFrame dataFrame)
        {
            if (dataFrame == null)
            {
                return new List<FrameObject>();
            }

            // FindObjects groups the nonzero pixels into blobs, and CleanNoise then drops the
            // small ones.
            var objects = FindObjects(dataFrame);
            CleanNoise(objects);

            return objects;
        }
        private static void CleanNoise(IList<FrameObject> objects)
        {
            for (int i = objects.Count - 1; i >= 0; i--)
            {
                // Example: a blob with 5 points is removed and one with 6 is kept. The loop runs
                // backwards so that RemoveAt does not shift entries not yet visited.
                if (objects[i].points.Count <= 5)
                {
                    objects.RemoveAt(i);
                }
            }
        }
        private static List<FrameObject> FindObjects(IDataFrame dataFrame)
        {
            var array = dataFrame.GetArray();
            var width = dataFrame.Width;
            var height = dataFrame.Height;

            var objects = new List<FrameObject>();

            //go from left to right and from top to bottom
            for (int x = 0; x < width; x++)
            {
                FrameObject lineObject = new FrameObject();
                List<FrameObject> currentObjects = new List<FrameObject>();

                for (int y = 0; y < height; y++)
                {
                    // The array is row-major: index = x + y × width.
                    int pixelInd = x +  y * width;
                    if (array[pixelInd] == 0)
                    {
                        continue;
                    }

                    //try to add to last frame
                    bool result = lineObject.AddToLine(x, y, array[pixelInd]);
                    //if fail then close frame, push to current objects, and create new one
                    if (result == false)
                    {
                        // A pixel that cannot extend the current run ends that run, and it starts
                        // the next run.
                        currentObjects.Add(lineObject);

                        //create new and push first pixel
                        lineObject = new FrameObject();
                        lineObject.AddToLine(x, y, array[pixelInd]);
                    }
                }

                //close and add
                if (lineObject.Initialized)
                {
                    // Only the run still open at the bottom of the column is closed here, then
                    // added.
                    lineObject.CloseRange();
                    currentObjects.Add(lineObject);
                }

                //if don't have any objects, then add all, else merge objects
                if (objects.Count == 0)
                {
                    // The first column with any runs seeds the blob list as it is.
                    objects.AddRange(currentObjects);
                }
                else
                {
                    List<FrameObject> newObjects = new List<FrameObject>();

                    foreach (var currentObj in currentObjects)
                    {
                        List<FrameObject> mergedToObjects = new List<FrameObject>();
                        bool merged = false;
                        //try to merge with each object
                        foreach (var obj in objects)
                        {
                            // Every blob that accepts the run is collected, because one run can
                            // touch several blobs from the previous column.
                            merged = obj.TryMerge(currentObj);
                            if (merged)
                            {
                                mergedToObjects.Add(obj);
                            }
                        }

                        // When a run touched several blobs, neighbouring ones are merged pairwise
                        // while SameEdges holds. The merged blob goes back to the end of the list.
                        if (mergedToObjects.Count > 1)
                        {
                            var previous = mergedToObjects.PopAt(0);
                            while (mergedToObjects.Count > 0)
                            {
                                var next = mergedToObjects.PopAt(0);
                                if (previous.SameEdges(next.activeEdges))
                                {
                                    objects.Remove(previous);
                                    objects.Remove(next);
                                    previous.Merge(next);
                                    objects.Add(previous);
                                }
                                else
                                {
                                    previous = next;
                                }
                            }
                        }

                        // A run that no blob accepted becomes a new blob.
                        if (merged == false && !newObjects.Contains(currentObj) && mergedToObjects.Count == 0)
                        {
                            newObjects.Add(currentObj);
                        }
                    }

                    objects.AddRange(newObjects);
                    // Called after each column so that every blob can update its edges against
                    // column x.
                    objects.ForEach(o => o.RightEdgeUpdate(x));
                }
            }
            // The runs of the last column become points too.
            objects.ForEach(o => o.RightEdgeUpdate(width));

            return objects;
        }

        public static List<PointD> GetInsideLegsCenter(IEnumerable<FrameObject> result)
        {
            // Flattens the sub-centres of all blobs into one list, in blob order, so a blob's
            // points cannot be told apart by position unless its count is known.
            return result
                .Select(frameObject => frameObject.CalculateObjectsGravity())
                .SelectMany(p => p)
                .ToList();
        }

        public static List<PointD> GetCenterOfGravityPoints(IEnumerable<FrameObject> result)
        {
            // One centre per blob, in the same order as the input.
            return result
                .Select(frameObject => frameObject.CalculateObjectGravity()).ToList();
        }

        public void Reset()
        {

        }
    }
}
