/*
 * Turns a session into swing metrics by building an analytic form of it, taking the heaviest frame
 * as the hit and cutting a window from 2 s before to 0.5 s after it. A short recording, an earlier
 * rival peak or a wobbly stance returns a bare status. Otherwise weight ratios, balances, phase
 * times and the centre-of-gravity path come from a few key frames.
 */
using System;
using System.Linq;
using Golf.Model.Sessions;
using BrisaVo.App.Extensions;

namespace Golf.Model.Analytics
{
    internal class SwingAnalyzer : ISwingAnalyzer
    {
        private readonly AnalyticSessionBuilder _sessionBuilder;

        public SwingAnalyzer(AnalyticSessionBuilder sessionBuilder)
        {
            _sessionBuilder = sessionBuilder;
        }

        /// <summary>
        /// Each call rebuilds the analytic session through the builder, so nothing is cached
        /// between calls.
        /// </summary>
        public SwingAnalyzeResult Analyze(ISession session)
        {
            var analyticSession = _sessionBuilder.Build(session);
            return Analyze(analyticSession);
        }

        private SwingAnalyzeResult Analyze(AnalyticSession session)
        {
            var countX = session.FrameSize.Width;
            var countY = session.FrameSize.Height;

            var w = session.DeviceSize.Width;
            var h = session.DeviceSize.Height;

            // Device units per frame cell; they scale the centre-of-gravity offsets, counted in
            // cells, into device units.
            var stepX = w/countX;
            var stepY = h/countY;

            // Sessions spanning under 2.5 s are rejected first; an empty Frames sequence makes Max
            // throw here instead.
            if (session.Frames.Max(x => x.TimeStamp) - session.Frames.Min(x => x.TimeStamp) < 2.5)
            {
                return new SwingAnalyzeResult(SwingAnalyzeStatus.SessionIsShort);
            }

            var maxWeight = session.Frames.Max(x => x.TotalWeight);

            // The hit is the first frame, in sequence order, carrying the largest total weight.
            var hitFrame = session.Frames.First(x => x.TotalWeight.IsEqualTo(maxWeight));
            var startFrame = session.Frames.LastOrDefault(x => x.TimeStamp.IsEqualOrLess(hitFrame.TimeStamp - 2));
            var endFrame = session.Frames.FirstOrDefault(x => x.TimeStamp.IsEqualOrBigger(hitFrame.TimeStamp + 0.5));
            // A hit within 2 s of the start or 0.5 s of the end leaves the window short as well.
            if (startFrame == null || endFrame == null)
            {
                return new SwingAnalyzeResult(SwingAnalyzeStatus.SessionIsShort);
            }

            var preMinWeight = session.Frames.Where(x => x.TimeStamp.IsBetween(startFrame.TimeStamp, hitFrame.TimeStamp)).Min(x => x.TotalWeight);
            var postMinWeight = session.Frames.Where(x => x.TimeStamp.IsBetween(hitFrame.TimeStamp, endFrame.TimeStamp)).Min(x => x.TotalWeight);

            // The pre-hit minimum is the last matching frame and the post-hit minimum the first,
            // so both lie nearest the hit.
            var preMinWeightFrame = session.Frames.Where(x => x.TimeStamp.IsBetween(startFrame.TimeStamp, hitFrame.TimeStamp)).Last(x => x.TotalWeight.IsEqualTo(preMinWeight));
            var postMinWeightFrame = session.Frames.Where(x => x.TimeStamp.IsBetween(hitFrame.TimeStamp, endFrame.TimeStamp)).First(x => x.TotalWeight.IsEqualTo(postMinWeight));

            // Scans every frame before the pre-hit minimum, not just the window, and yields 0 when
            // there are none; an earlier weight of 90 against a peak of 100 exceeds 85% and gives
            // WeakPeak.
            var maxWeightPre = session.Frames.Where(x => x.TimeStamp.IsLess(preMinWeightFrame.TimeStamp)).Select(x => x.TotalWeight).DefaultIfEmpty().Max();
            if (maxWeightPre > 0.85 * maxWeight)
            {
                return new SwingAnalyzeResult(SwingAnalyzeStatus.WeakPeak);
            }

            // Widest horizontal distance of the centre of gravity from the middle column on each
            // side of the hit; the frames are then found by matching X to middle plus or minus
            // that distance.
            var backCog = session.Frames.Where(x => x.TimeStamp.IsBetween(startFrame.TimeStamp, hitFrame.TimeStamp)).Max(x => Math.Abs(x.Cog.X - countX * 0.5));
            var frontCog = session.Frames.Where(x => x.TimeStamp.IsBetween(hitFrame.TimeStamp, endFrame.TimeStamp)).Max(x => Math.Abs(x.Cog.X - countX * 0.5));

            var backCogFrame = session.Frames.Where(x => x.TimeStamp.IsBetween(startFrame.TimeStamp, hitFrame.TimeStamp)).Last(x => x.Cog.X.IsEqualTo(countX * 0.5 + backCog) || x.Cog.X.IsEqualTo(countX * 0.5 - backCog));
            var frontCogFrame = session.Frames.Where(x => x.TimeStamp.IsBetween(hitFrame.TimeStamp, endFrame.TimeStamp)).First(x => x.Cog.X.IsEqualTo(countX * 0.5 + frontCog) || x.Cog.X.IsEqualTo(countX * 0.5 - frontCog));

            var leftBack = backCogFrame.Cog.X < (session.FrameSize.Width) * 0.5;

            // The first second from startFrame is the stance baseline: its mean weight is the
            // reference for the ratios, and a max-to-min spread above 1.1, such as 80 against 70,
            // gives UnsteadyBalance.
            var trueWeight = session.Frames.Where(x => x.TimeStamp.IsBetween(startFrame.TimeStamp, startFrame.TimeStamp + 1)).Average(x => x.TotalWeight);
            var maxBalanceWeight = session.Frames.Where(x => x.TimeStamp.IsBetween(startFrame.TimeStamp, startFrame.TimeStamp + 1)).Max(x => x.TotalWeight);
            var minBalanceWeight = session.Frames.Where(x => x.TimeStamp.IsBetween(startFrame.TimeStamp, startFrame.TimeStamp + 1)).Min(x => x.TotalWeight);

            if (maxBalanceWeight/minBalanceWeight > 1.1)
            {
                return new SwingAnalyzeResult(SwingAnalyzeStatus.UnsteadyBalance);
            }

            var hitWeightRatio = maxWeight/trueWeight;
            // Balances are percentages of the frame's total weight: TotalBack 30 of 120 gives 25
            // when leftBack holds and 75 otherwise.
            var hitBalance = leftBack ? hitFrame.TotalBack*100/hitFrame.TotalWeight : 100-100*hitFrame.TotalBack/hitFrame.TotalWeight;
            var preMinRatio = preMinWeight/trueWeight;
            var postMinRatio = postMinWeight/trueWeight;
            var backWeightBalance = leftBack ? 100*preMinWeightFrame.TotalBack/preMinWeightFrame.TotalWeight : 100-100*preMinWeightFrame.TotalBack/preMinWeightFrame.TotalWeight;
            var frontWeightBalance = leftBack ? 100*frontCogFrame.TotalBack/frontCogFrame.TotalWeight : 100-100*frontCogFrame.TotalBack/frontCogFrame.TotalWeight;
            // Back time runs from the pre-hit minimum to the hit, front time from the hit to the
            // widest front frame.
            var backTime = hitFrame.TimeStamp-preMinWeightFrame.TimeStamp;
            var frontTime = frontCogFrame.TimeStamp - hitFrame.TimeStamp;
            var swingTime = backTime+frontTime;

            // Straight-line travel from the pre-hit minimum frame to the front frame, scaled per
            // axis: 3 cells across at step 1 and 2 cells down at step 2 give 5.
            var swingCogRangeIn = Math.Sqrt(Math.Pow((frontCogFrame.Cog.X-preMinWeightFrame.Cog.X)*stepX, 2)+Math.Pow((frontCogFrame.Cog.Y-preMinWeightFrame.Cog.Y)*stepY, 2));
            // 0.0254 m per inch, 12 inches per foot, 0.3048 m per foot: 6 in over 0.5 s is 1 ft/s,
            // or 0.3048 m/s.
            var swingCogRangeMeter = swingCogRangeIn*0.0254;
            var swingSpeedFeetSec = swingCogRangeIn/swingTime/12;
            var swingSpeedMeterSec = swingSpeedFeetSec*0.3048;
            // Math.Atan keeps the angle between -90 and 90 degrees, so a path and its reverse give
            // the same value.
            var swingCogAngle = Math.Atan((frontCogFrame.Cog.Y-preMinWeightFrame.Cog.Y)/(frontCogFrame.Cog.X-preMinWeightFrame.Cog.X))*180/Math.PI;

            return new SwingAnalyzeResult(SwingAnalyzeStatus.Ok)
            {
                LeftBack = leftBack,
                TrueWeight = trueWeight,
                HitWeightRatio = hitWeightRatio,
                HitBalance = hitBalance,
                PreMinRatio = preMinRatio,
                PostMinRatio = postMinRatio,
                BackWeightBalance = backWeightBalance,
                FrontWeightBalance = frontWeightBalance,
                BackTime = backTime,
                FrontTime = frontTime,
                SwingTime = swingTime,
                SwingCogRangeIn = swingCogRangeIn,
                SwingCogRangeMeter = swingCogRangeMeter,
                SwingSpeedFeetSec = swingSpeedFeetSec,
                SwingSpeedMeterSec = swingSpeedMeterSec,
                SwingCogAngle = swingCogAngle,
            };
        }
    }
}
