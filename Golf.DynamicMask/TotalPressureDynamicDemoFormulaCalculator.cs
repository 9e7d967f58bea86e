/*
 * Turns each pressure frame into gait figures. It splits the frame into connected pressure blobs,
 * computes pressure-weighted centres, tracks which blob is the first leg and which the second
 * across frames, and writes distances, angles and landing data to target.FormulaFrame. Calc drives
 * the flow: GetFrameObjects, the centre helpers, UpdateLegs, then FindPoints. FindPoints keeps
 * per-instance fields so the first leg's heel centre and the second leg's landing centres are each
 * captured only once. Leg identity lives in a static list that every instance shares; it is
 * cleared only when a frame has no objects. Pitcher apps get extra board-distance, height-ratio
 * and landing-angle figures.
 */
using BrisaVo.App;
using BrisaVo.App.Models;
using BrisaVo.SDK.Models;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Formula;
using Golf.Model.Configs;
using Golf.Model.Sessions;
using Golf.DynamicMask.Objects;
using Golf.Repo.Students;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using BrisaVo.Graph;
using BrisaVo.Graph.Extensions;

namespace Golf.DynamicMask {
    public class TotalPressureDynamicDemoFormulaCalculator : IFormulaCalculator
    {
        /// <summary>
        /// Offset into the reversed first-leg history. When the second leg lands, the heel centre
        /// is taken from the first-leg object recorded this many frames earlier.
        /// </summary>
        private const int FRAMES_BACK_TO_FULL_LEG = 80;
        /// <summary>
        /// First-leg objects, one per frame, each with its frame attached. Entries are added only
        /// while _firstLegHeelCenter is null, and the list is cleared once the heel centre is
        /// captured.
        /// </summary>
        private readonly List<FrameObject> _firstLegHistory = new List<FrameObject>();
        /// <summary>
        /// Set once, when the second leg first touches down and history exists. While it stays
        /// null, FindPoints keeps recording first-leg frames.
        /// </summary>
        private PointD _firstLegHeelCenter;
        private PointD _secondLegFirstTouchPoint;
        /// <summary>
        /// Horizontal gravity points of the second leg, captured on the first frame where that leg
        /// is at max pressure. Index 1 is read as the landing start, so at least two entries are
        /// assumed.
        /// </summary>
        private List<PointD> _secondLegCentersInside;
        private PointD _secondLegCenter;
        private readonly Func<ISession> _sessionFunc;
        private readonly IAppCurrent _app;
        private IStudentRepository _repository;

        /// <summary>
        /// Static, so leg numbering carries across frames and is shared by every calculator
        /// instance. UpdateLegs replaces it with the masks matched in the current frame and clears
        /// it when a frame has no objects.
        /// </summary>
        private static List<LegMask> _previousLegState = new List<LegMask>();

        /// <summary>
        /// Dependencies are resolved from the Di container here. sessionFunc may be null, because
        /// every use goes through ?.Invoke().
        /// </summary>
        public TotalPressureDynamicDemoFormulaCalculator(Func<ISession> sessionFunc)
        {
            _sessionFunc = sessionFunc;
            _app = Di.Get<IAppCurrent>();
            _repository = Di.Get<IStudentRepository>();
        }

        public LegLanding SecondLegLanding { get; set; }

        /// <summary>
        /// Objects whose minX exceeds 8 count as the second leg when a fresh mask is numbered from
        /// position alone.
        /// </summary>
        private static bool IsOnSecondBoard( FrameObject f ) => f.minX > 8;

        /// <summary>
        /// Order matters here: FindPoints runs after the leg angles are set, so SecondLegLanding
        /// and FirstLegCog reflect captures made on this same frame. In pitcher mode, Distance
        /// computed by legs is later overwritten with the board distance.
        /// </summary>
        public void Calc(FormulaCalcTarget target) {
            var frame = target.Frame;

            // Objects with five or fewer points are already removed, so Cog below is non-null only
            // when exactly two larger blobs remain.
            var frameObjects = GetFrameObjects(frame);
            target.FormulaFrame.Cog = CalculateMiddlePoint(frameObjects);
            target.FormulaFrame.CogTrue = CalculateMiddlePointTrue(frameObjects);
            target.FormulaFrame.ObjectCogs = CalculateListMiddlePoint(frameObjects);
            
            var legs = UpdateLegs(frameObjects);
            legs.gravityPoints = GetCenterOfGravityPoints(frameObjects);
            legs.insideLegsCenters = GetInsideLegsCenter(frameObjects);

            target.FormulaFrame.GravityPoints = legs.gravityPoints;
            target.FormulaFrame.InsideLegsCenters = legs.insideLegsCenters;
            // The same gravity points are computed again here. With exactly two objects they
            // become the left and right centres, in the order FindObjects produced them.
            List<PointD> centerOfGravityPoints = GetCenterOfGravityPoints(frameObjects);
            if (centerOfGravityPoints.Count == 2) {
                legs.leftGravityCenter = centerOfGravityPoints[0];
                legs.rightGravityCenter = centerOfGravityPoints[1];
            }
            target.FormulaFrame.Distance = legs.Distance(Units.Inches, _app.Type);
            // If any link in the chain is null, degree is null, and null != 180 is true, so the
            // angles are computed as if unrotated.
            var degree = _sessionFunc?.Invoke()?.Device?.SettingsPack?.DrawPrefs2D?.RotateDegree;
            target.FormulaFrame.LeftAngle = legs.LeftAngle(degree != 180);
            target.FormulaFrame.RightAngle = legs.RightAngle(degree != 180);

            // Left-handed students get mirrored angles. For example, a left angle of 30 becomes
            // 150. The student is looked up by GolfConfig.App.CurrentStudentId on each call.
            if(_repository.Get(s => s.Id == GolfConfig.App.CurrentStudentId).IsLeft)
            {
                target.FormulaFrame.LeftAngle = 180 - target.FormulaFrame.LeftAngle;
                target.FormulaFrame.RightAngle = 180 - target.FormulaFrame.RightAngle;
            }

            FindPoints(legs, frame);

            target.FormulaFrame.SecondLegLanding = SecondLegLanding.ToString();
            target.FormulaFrame.FirstLegCog = _firstLegHeelCenter;

            if (_app.Type != AppCurrentType.Pitcher) {
                return;
            }

            // Set only after the second leg reaches max pressure, and in pitcher mode only when
            // its index-1 X exceeds 10.
            if (_secondLegCentersInside != null)
            {
                target.FormulaFrame.FirstLegCog = _firstLegHeelCenter;
                target.FormulaFrame.SecondLegStart = _secondLegCentersInside[1].Clone();

                // Returning here also skips the CenterAngle block below.
                if ( _secondLegCentersInside[1].X < 10 ) {
                    return;
                }

                target.FormulaFrame.Distance = CalculateDistancePitcherBoard();
                // A zero student height gives a ratio of 0 instead of dividing by zero.
                if ( _repository.Get( s => s.Id == GolfConfig.App.CurrentStudentId ).Height == 0 ) {
                    target.FormulaFrame.DistanceHeightPercent = 0d;
                } else {
                    target.FormulaFrame.DistanceHeightPercent =
                        target.FormulaFrame.Distance / _repository.Get( s => s.Id == GolfConfig.App.CurrentStudentId ).Height;
                }

                target.FormulaFrame.SecondLegCogsInside =
                    _secondLegCentersInside.Select(p => p.Clone()).ToList();

                // Landing angle is measured from the second leg's index-1 centre to its index-0
                // centre.
                target.FormulaFrame.LandingAngle = CalculateAngle(_secondLegCentersInside[1], _secondLegCentersInside[0]);
            }

            // The block needs both captures. For a left-handed student, a negative angle is
            // CLOSED. Otherwise a non-negative angle is CLOSED, so the sign rule is reversed.
            if (_secondLegCenter != null && _firstLegHeelCenter != null) {

                target.FormulaFrame.SecondLegCog = _secondLegCenter;
                target.FormulaFrame.CenterAngle = CalculateAngle(_firstLegHeelCenter, _secondLegCenter);

                if(_repository.Get(s => s.Id == GolfConfig.App.CurrentStudentId).IsLeft)
                {
                    if (target.FormulaFrame.CenterAngle < 0) {
                        target.FormulaFrame.TypeCenterAngle = "CLOSED";
                    }
                    else {
                        target.FormulaFrame.TypeCenterAngle = "OPEN";
                    }
                }
                else
                {
                    if (target.FormulaFrame.CenterAngle >= 0) {
                        target.FormulaFrame.TypeCenterAngle = "CLOSED";
                    }
                    else {
                        target.FormulaFrame.TypeCenterAngle = "OPEN";
                    }
                }

            }
        }

        /// <summary>
        /// Pressure-weighted centre of both legs together. The numerators add X*Pressure and
        /// Y*Pressure over every point, and the divisor is the sum of the objects' fullPressure.
        /// Example: if one point (2,3) at pressure 10 and one point (6,5) at pressure 30 give
        /// fullPressure totals of 10 and 30, the result is (200/40, 180/40) = (5, 4.5).
        /// </summary>
        public static PointD CalculateMiddlePoint(List<FrameObject> objects) {
            if (objects.Count != 2) {
                return null;
            }

            var pressure = 0;
            var PointX = 0;
            var PointY = 0;

            foreach (var frameObject in objects)
            {
                pressure += frameObject.fullPressure;
                foreach (var point in frameObject.points.Values) {
                    PointX += point.X * point.Pressure;
                    PointY += point.Y * point.Pressure;
                }
            }

            return new PointD((double)PointX / pressure, (double)PointY / pressure);
        }

        /// <summary>
        /// Same weighting as CalculateMiddlePoint, but for any object count. It returns null when
        /// the total fullPressure is not positive.
        /// </summary>
        public static PointD CalculateMiddlePointTrue(List<FrameObject> objects) {

            var pressure = 0;
            var PointX = 0;
            var PointY = 0;

            foreach (var frameObject in objects)
            {
                pressure += frameObject.fullPressure;
                foreach (var point in frameObject.points.Values)
                {
                    PointX += point.X * point.Pressure;
                    PointY += point.Y * point.Pressure;
                }
            }

            if (pressure > 0) {
                return new PointD((double) PointX / pressure, (double) PointY / pressure);
            }
            else {
                return null;
            }

        }


        /// <summary>
        /// One centre per object, in object order. Only points whose pressure exceeds the
        /// "trashhold" setting count, and their own pressures form the divisor.
        /// </summary>
        public static List<PointD> CalculateListMiddlePoint(List<FrameObject> objects)
        {
            var res = new List<PointD>();
            // A missing or non-integer setting gives -1, so every point with pressure 0 or more
            // passes the filter.
            if (!int.TryParse(ConfigurationManager.AppSettings["trashhold"], out var threshold)) {
                threshold = -1;
            }
            var count = 0;
            foreach (var frameObject in objects)
            {
                var pressure = 0;
                var PointX = 0;
                var PointY = 0;
                foreach ( var point in frameObject.points.Values ) {
                    if ( point.Pressure > threshold ) {
                        PointX += point.X * point.Pressure;
                        PointY += point.Y * point.Pressure;
                        pressure += point.Pressure;
                    }
                }
                if (pressure > 0) {
                    res.Add(new PointD((double)PointX / pressure, (double)PointY / pressure));
                }
                else {
                    // (-1,-1) marks an object with no qualifying pressure, keeping the result the
                    // same length as the input.
                    res.Add(new PointD(-1, -1));
                }

                count++;
            }

            return res;
        }

        private IDataFrame UpdateFrame(IDataFrame frame) {
            var degree = _sessionFunc?.Invoke()?.Device?.SettingsPack?.DrawPrefs2D?.RotateDegree;
            var flip = _sessionFunc?.Invoke()?.Device?.SettingsPack?.DrawPrefs2D?.Flip;
            var dataFrame = new Frame(frame.Size, frame.TimeStamp, frame.GainDelay);
            if ( degree?.Equals(180) == true ) {
                if ( flip == false ) {
                    for ( var i = 0; i < frame.Width; i++ ) {
                        for ( var j = 0; j < frame.Height; j++ ) {
                            dataFrame.Set(i, j, frame.Get(frame.Width - i - 1, frame.Height - j - 1));
                        }
                    }
                }
                else {
                    for ( var i = 0; i < frame.Width; i++ ) {
                        for ( var j = 0; j < frame.Height; j++ ) {
                            dataFrame.Set(i, j, frame.Get(i, frame.Height - j - 1));
                        }
                    }
                }
            }
            else {
                if ( flip == false ) {
                    for ( var i = 0; i < frame.Width; i++ ) {
                        for ( var j = 0; j < frame.Height; j++ ) {
                            dataFrame.Set(i, j, frame.Get(i, j));
                        }
                    }
                }
                else {
                    for ( var i = 0; i < frame.Width; i++ ) {
                        for ( var j = 0; j < frame.Height; j++ ) {
                            dataFrame.Set(i, j, frame.Get(frame.Width - i - 1, j));
                        }
                    }
                }
            }

            return dataFrame;
        }

        /// <summary>
        /// Called once per frame after UpdateLegs. It captures the first-leg heel centre from
        /// history, then the second-leg landing centres, then records the current first-leg object.
        /// Because recording comes last, the current frame is never part of the capture made on the
        /// same call.
        /// </summary>
        private void FindPoints(LegsHolder legs, IDataFrame frame) {
            if (_firstLegHeelCenter == null) {
                // This is null whenever no second-leg object is associated with this frame, so
                // capture waits for the second leg.
                _secondLegFirstTouchPoint = legs.associatedObjectSecond?.CalculateObjectGravity();
                // once the second leg touches down, take the first leg frame recorded FRAMES_BACK_TO_FULL_LEG frames earlier
                if ( _secondLegFirstTouchPoint != null && _firstLegHistory.Count > 0 )
                {
                    // The history is reversed so index 0 is the latest frame and index
                    // FRAMES_BACK_TO_FULL_LEG is that many frames earlier; with fewer frames
                    // recorded the earliest one is taken.
                    _firstLegHistory.Reverse();
                    var objectGravityPoints =
                        _firstLegHistory[Math.Min(FRAMES_BACK_TO_FULL_LEG, _firstLegHistory.Count - 1)].CalculateObjectsGravityVertical()
                                                                 .Select(p => new PointD(p.X, p.Y))
                                                                 .ToList();
                    // Pitcher apps take index 0 of the vertical gravity points for left-handed
                    // students. Every other case takes index 1.
                    if ( _app.Type != AppCurrentType.Pitcher ) {
                        _firstLegHeelCenter = objectGravityPoints[1];
                    }
                    else if ( _repository.Get( s => s.Id == GolfConfig.App.CurrentStudentId ).IsLeft ) {
                        _firstLegHeelCenter = objectGravityPoints[0];

                    }
                    else {
                        _firstLegHeelCenter = objectGravityPoints[1];
                    }

                    // Clearing the history plus the null check on _firstLegHeelCenter makes the
                    // heel centre a one-time capture for this calculator instance; until then each
                    // frame with the second leg down tries it.
                    _firstLegHistory.Clear();
                }
            }

            // Capture happens once, on the first frame where the second-leg object is present and
            // its mask reports max pressure.
            if (legs.associatedObjectSecond != null && legs.legMask2.IsMaxPressure && _secondLegCentersInside == null)
            {

                if (_app.Type != AppCurrentType.Pitcher) {
                    _secondLegCentersInside = legs.associatedObjectSecond.CalculateObjectsGravityHorizontal()
                                                  .Select(p => new PointD(p.X, p.Y))
                                                  .ToList();
                    _secondLegCenter = _secondLegCentersInside[1];
                    SecondLegLanding = legs.legMask2.Landing;
                }
                else {


                    // Pitcher mode captures only if the index-1 horizontal centre lies at X above
                    // 10. Otherwise it retries on the next qualifying frame.
                    if (legs.associatedObjectSecond.CalculateObjectsGravityHorizontal()
                            .Select(p => new PointD(p.X, p.Y))
                            .ToList()[1].X > 10) {

                        _secondLegCentersInside = legs.associatedObjectSecond.CalculateObjectsGravityHorizontal()
                                                      .Select(p => new PointD(p.X, p.Y))
                                                      .ToList();
                        _secondLegCenter = _secondLegCentersInside[1];
                        SecondLegLanding = legs.legMask2.Landing;
                    }
                }
            }

            // The frame is attached to the stored object so the history entry keeps its source
            // frame.
            if (legs.associatedObjectFirst != null && _firstLegHeelCenter == null)
            {
                legs.associatedObjectFirst.Frame = frame;
                _firstLegHistory.Add(legs.associatedObjectFirst);
            }
        }

        private double CalculateDistancePitcherBoard() {
            // The board distance uses only the landing start point at index 1; Calc calls this
            // only after that list has been captured.
            var secondTouchPoint = new Point<double>(_secondLegCentersInside[1].X, _secondLegCentersInside[1].Y);

            // Both points share the same Y, so this is the horizontal gap |X - 40|, scaled once by
            // the 0.8984375 factor.
            var distanceX = PointDistance(secondTouchPoint, new Point<double> ( 40, secondTouchPoint.Y )) * 0.8984375;
            // Worked example: X = 30 gives 10 * 0.8984375 = 8.984375, then + 36.390625 + 2 =
            // 47.375.
            return 36.390625 + distanceX + 2;
        }

        /// <summary>
        /// Plain Euclidean distance between two points.
        /// </summary>
        private double PointDistance(Point<double> one, Point<double> two)
        {
            return Math.Sqrt(Math.Pow(one.X - two.X,2) + Math.Pow(one.Y - two.Y,2));
        }

        /// <summary>
        /// The 32 terms cancel, so dy is point.Y - secondPoint.Y, and the result equals
        /// atan2(secondPoint.Y - point.Y, dx) in degrees. Example: point (0,10) and secondPoint
        /// (10,0) give dy 10 and dx 10, so atan2 gives 45° and the method returns -45.
        /// </summary>
        public static double CalculateAngle(PointD point, PointD secondPoint)
        {
            var dy = 32 - secondPoint.Y - (32 - point.Y);
            var dx = secondPoint.X - point.X;

            return -Math.Atan2(dy, dx) * 180 / Math.PI;
        }

        /// <summary>
        /// Matches this frame's objects to the previous masks so each blob keeps its leg number. It
        /// returns a holder with the leg state and, for two legs, the pressure split. On the first
        /// frame after an empty state, the masks are seeded but the holder carries NoLegs.
        /// </summary>
        public static LegsHolder UpdateLegs(List<FrameObject> objects)
        {
            var currentLegState = LegsState.NoLegs;

            // reset ALL leg state if no object in frame
            if (objects.Count == 0)
            {
                _previousLegState.Clear();
                return LegsHolder.Empty;
            }

            // 3 and more objects in frame
            if (objects.Count > 2)
                return new LegsHolder(LegsState.TooManyObjects);

            // on case there are first objects
            if (objects.Count > 0 && _previousLegState.Count == 0)
            {
                // update objects
                foreach (var frameObject in objects)
                {
                    // Seeding numbers each object purely by board position.
                    var legNumber = IsOnSecondBoard(frameObject)
                                        ? 2
                                        : 1;
                    var legMask = new LegMask(frameObject, legNumber);
                    _previousLegState.Add(legMask);
                }
            } // end if first object
            else if(objects.Count <= 2)
            {
                // Entries are added in object order, one per object, so an index into this list
                // later matches the same index into objects.
                var legMaskList = new List<LegMask>();
                // for all objects in list
                foreach (var frameObject in objects)
                {
                    LegMask previousMask = null;
                    // for all masks in list
                    foreach (var legMask in _previousLegState)
                    {
                        // The first mask that matches is updated with the new object and taken off
                        // the previous list, so one mask cannot claim two objects.
                        if (!legMask.Match(frameObject)) continue;
                        previousMask = legMask;
                        legMask.Update(frameObject);
                        legMaskList.Add(legMask);
                        break;
                    }
                    if (previousMask == null)
                    {
                        //I NEED TO DETECT LEGNUMBER
                        var legNumber = legMaskList.Count == 0
                            ? IsOnSecondBoard(frameObject)
                                ? 2
                                : 1
                            : legMaskList[0].number == 1
                                ? 2
                                : 1;
                        legMaskList.Add(new LegMask(frameObject, legNumber));
                    }
                    else
                    {
                        _previousLegState.Remove(previousMask);
                    }
                }

                if (_previousLegState.Count > 0 && _previousLegState.Count + legMaskList.Count <= objects.Count)
                {
                    currentLegState = (LegsState)_previousLegState[0].number;
                    legMaskList.Add(_previousLegState[0]);
                }

                _previousLegState = legMaskList;

                // A single mask is cast from its number to LegsState. First- and second-leg states
                // return a holder carrying that object and mask.
                if (legMaskList.Count == 1 && currentLegState == LegsState.NoLegs)
                {
                    currentLegState = (LegsState)legMaskList[0].number;
                    switch (currentLegState) {
                        case LegsState.FirstLeg: return new LegsHolder(currentLegState){associatedObjectFirst = legMaskList[0].currentObject, legMask1 = legMaskList[0]};
                        case LegsState.SecondLeg: return new LegsHolder(currentLegState){associatedObjectSecond = legMaskList[0].currentObject, legMask2 = legMaskList[0]};
                    }
                } else {
                    currentLegState = LegsState.TwoLegs;
                }
            }
            else
            {
                currentLegState = LegsState.TooManyObjects;
            }

            if (currentLegState != LegsState.TwoLegs)
                return new LegsHolder(currentLegState);

            // The index of leg 1 is used on objects too, which relies on the order kept above.
            var firstLeg = _previousLegState.FindIndex(c => c.number == 1);

            // If neither mask is numbered 1, a bare TwoLegs holder is returned with no split.
            if (firstLeg == -1)
                return new LegsHolder(currentLegState);

            // Truncated integer share. Example: fullPressure 300 and 700 give (int)(100*300/1000)
            // = 30 for the first leg and 70 for the second.
            var firstPercent = (int)(100f * objects[firstLeg].fullPressure / objects.Sum(o => o.fullPressure));

            return new LegsHolder(currentLegState) {
                first = firstPercent,
                second = 100 - firstPercent,
                associatedObjectFirst = objects[firstLeg],
                associatedObjectSecond = objects.Find(o => o != objects[firstLeg]),
                legMask1 = _previousLegState[firstLeg],
                legMask2 = _previousLegState[firstLeg == 0 ? 1 : 0]
            };
        }

        /// <summary>
        /// One gravity point per object, in object order.
        /// </summary>
        public static List<PointD> GetCenterOfGravityPoints(IEnumerable<FrameObject> result)
        {
            return result.Select(frameObject => frameObject.CalculateObjectGravity()).ToList();
        }
        /// <summary>
        /// A null frame yields no objects, which UpdateLegs treats as an empty scene.
        /// </summary>
        private static List<FrameObject> GetFrameObjects(IDataFrame dataFrame)
        {
            if (dataFrame == null)
                return new List<FrameObject>();

            var frameObjects = FindObjects(dataFrame);
            CleanNoise(frameObjects);
            return frameObjects;
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift the indices still to be visited. Blobs of
        /// five or fewer points are dropped.
        /// </summary>
        private static void CleanNoise(IList<FrameObject> objects)
        {
            var i = objects.Count - 1;
            while (i >= 0)
            {
                if (objects[i].points.Count <= 5)
                {
                    objects.RemoveAt(i);
                }

                --i;
            }
        }

        /// <summary>
        /// Scans column by column. Runs of non-zero cells within a column are merged into objects
        /// found in earlier columns, so connected areas become one FrameObject. Cells are read
        /// row-major, at i + j * width.
        /// </summary>
        private static List<FrameObject> FindObjects(IDataFrame dataFrame)
        {
            ushort[] source = dataFrame.GetArray();
            int width = dataFrame.Width;
            int height = dataFrame.Height;
            var resultFrameObjects = new List<FrameObject>();
            for (int i = 0; i < width; i++)
            {
                var lineObject = new FrameObject();
                var columnObjects = new List<FrameObject>();
                for (int j = 0; j < height; j++)
                {
                    int index = i + j * width;
                    // Zero cells are skipped. A non-zero cell that AddToLine rejects ends the
                    // current run and starts a new one.
                    if ( source[index] <= 0 || lineObject.AddToLine( i, j, source[index] ) ) {
                        continue;
                    }

                    columnObjects.Add( lineObject );
                    lineObject = new FrameObject();
                    lineObject.AddToLine( i, j, source[index] );
                }

                // Only the last run of a column gets CloseRange here.
                if (lineObject.Initialized)
                {
                    lineObject.CloseRange();
                    columnObjects.Add(lineObject);
                }

                // The first column with any runs seeds the result list directly.
                if (resultFrameObjects.Count == 0)
                {
                    resultFrameObjects.AddRange(columnObjects);
                }
                else
                {
                    var newObjects = new List<FrameObject>();
                    foreach (var columnObject in columnObjects)
                    {
                        var mergedInto = new List<FrameObject>();
                        bool merged = false;
                        // A run is offered to every existing object, and each one that accepts it
                        // is collected. Note that merged keeps only the last TryMerge result.
                        foreach (var existingObject in resultFrameObjects)
                        {
                            merged = existingObject.TryMerge(columnObject);
                            if (merged)
                            {
                                mergedInto.Add(existingObject);
                            }
                        }

                        // When a run joins several objects, neighbouring pairs with the same
                        // active edges are fused into one, and the fused object stays in the
                        // result list.
                        if (mergedInto.Count > 1)
                        {
                            var frameObject = mergedInto.PopAt(0);
                            while (mergedInto.Count > 0)
                            {
                                var nextObject = mergedInto.PopAt(0);
                                if (frameObject.SameEdges(nextObject.activeEdges))
                                {
                                    resultFrameObjects.Remove(frameObject);
                                    resultFrameObjects.Remove(nextObject);
                                    frameObject.Merge(nextObject);
                                    resultFrameObjects.Add(frameObject);
                                    continue;
                                }

                                frameObject = nextObject;
                            }
                        }
                        
                        // Runs accepted by no object become new objects. They join the result only
                        // after the whole column is processed, so runs of the same column are not
                        // merged into each other.
                        if (!merged && !newObjects.Contains(columnObject) && mergedInto.Count == 0) {
                            newObjects.Add( columnObject );
                        }
                    }
                    resultFrameObjects.AddRange(newObjects);
                    // Edges are updated with the current column index after merging.
                    resultFrameObjects.ForEach(delegate(FrameObject o) {
                        o.RightEdgeUpdate(i);
                    });
                }
            }
            // The runs of the last column become points too.
            resultFrameObjects.ForEach(o => o.RightEdgeUpdate(width));
            return resultFrameObjects;
        }

        /// <summary>
        /// Flattens each object's list of gravity points into one list, keeping object order.
        /// </summary>
        public static List<PointD> GetInsideLegsCenter(IEnumerable<FrameObject> result)
        {
            return result.Select(frameObject => frameObject.CalculateObjectsGravity()).SelectMany(p=>p).ToList();
        }

        public void Reset() {

        }
    }
}
