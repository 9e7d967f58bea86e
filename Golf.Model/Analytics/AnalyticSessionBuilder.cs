/*
 * Turns a recorded session into an AnalyticSession by walking every frame once. For each frame it
 * computes a centre of gravity over the session's first mask and a weight under each of two side
 * masks. The three masks, the weight calculator and frame 0's timestamp are fetched once before
 * the loop. The session therefore needs a frame at index 0 and masks of the expected kind.
 */
using System.Linq;
using BrisaVo.App.Calculators;
using BrisaVo.App.Formulas;
using BrisaVo.SDK.Models;

namespace Golf.Model.Analytics
{
    internal class AnalyticSessionBuilder
    {
        private readonly CogCalculator _cogCalculator;
        public AnalyticSessionBuilder(CogCalculator cogCalculator)
        {
            _cogCalculator = cogCalculator;
        }

        public AnalyticSession Build(Golf.Model.Sessions.ISession session)
        {
            var analyticSession = new AnalyticSession
            {
                FrameSize = session.FrameSize,
                DeviceSize = session.Device.Settings.FramePhysSize,
            };

            var leftMask = GetLeftMask(session);
            var rightMask = GetRightMask(session);
            var fullMask = GetFullMask(session);
            // Frame 0's timestamp is the zero point, so a frame taken 1.5 s after it gets
            // TimeStamp 1.5.
            var basicTime = session.GetFrame(0).TimeStamp;
            var weightCalculator = new WeightCalculator(session.Device.Settings);

            for (int i = 0; i < session.FramesCount; i++)
            {
                var frame = session.GetFrame(i);
                var cog = _cogCalculator.Calc(frame, fullMask, 1);
                var leftWeight = weightCalculator.Calc(frame, leftMask);
                var rightWeight = weightCalculator.Calc(frame, rightMask);

                // The weight under the left mask is stored as TotalFront and the weight under the
                // right mask as TotalBack.
                var analyticFrame = new AnalyticFrame
                {
                    FrameNo = i,
                    TimeStamp = (frame.TimeStamp - basicTime).TotalSeconds,
                    Cog = cog,
                    TotalFront = leftWeight,
                    TotalBack = rightWeight
                };
                analyticSession.Frames.Add(analyticFrame);
            }

            return analyticSession;
            
        }

        private FrameMask  GetFullMask(Golf.Model.Sessions.ISession session)
        {
            // Whatever mask sits at index 0 of the session's mask collection is used as the
            // full-area mask.
            return session.Masks[0];
        }

        private FrameMask GetLeftMask(Golf.Model.Sessions.ISession session)
        {
            return GetMask(session, true);
        }

        private FrameMask GetRightMask(Golf.Model.Sessions.ISession session)
        {
            return GetMask(session, false);
        }

        private FrameMask GetMask(Sessions.ISession session, bool isLeft)
        {
            // Takes the first mask named Front or Back whose value at index 0 equals isLeft; if
            // none matches, First throws InvalidOperationException.
            return session.Masks.Masks.First(x => (x.Name == "Front" || x.Name == "Back")  && x.Get(0) == isLeft);
        }
    }
}
