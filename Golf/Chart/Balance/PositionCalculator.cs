/*
 * Maps a horizontal pixel coordinate in the chart's work area to a session time or a frame number.
 * Each method clamps coordinates left or right of the work area to the range ends, takes the
 * coordinate's fraction across the work width, and caps its result at the range end.
 */
namespace Golf.Chart.Balance {

    using System;

    using Golf.Bl.Formula;
    using Golf.Bl.Sessions;

    public class PositionCalculator {

        private readonly IFormulaPack _pack;

        public PositionCalculator(IFormulaPack formulaPack)
        {
            _pack = formulaPack;
        }

        public double GetTimeByCoord(double position, ChartRange chartRange, ChartSizes sizes)
        {
            if (position < sizes.Work.Left) return chartRange.TimeRange.From;
            if (position > sizes.Work.Right) return chartRange.TimeRange.To;

            // значение 0..1 - где по горизонтали находится координата
            var coeff = (position - sizes.Work.Left ) / sizes.Work.Width;
            // значение в секундах, которое реально будет отображаться в видимой области
            var visibleDuration = chartRange.VisibleDurationSec * coeff;
            // значение времени сессии, которое соответсвует этой коордиате
            var value = chartRange.TimeRange.From + visibleDuration;

            // With work left 40 and width 445, x = 262.5 is fraction 0.5. Ten visible seconds from
            // time 20 then give 25, which is kept only if it is not past To.
            return value <= chartRange.TimeRange.To ? value : chartRange.TimeRange.To;
        }

        public int GetFrameNoByCoordFromRange(double coordX, ChartRange chartRange, ChartSizes sizes)
        {
            if (coordX < sizes.Work.Left) return chartRange.FrameRange.From;
            if (coordX > sizes.Work.Right) return chartRange.FrameRange.To;

            // значение 0..1 - где по горизонтали находится координата
            var coeff = (coordX - sizes.Work.Left) / sizes.Work.Width;

            // кол-во кадров для отображения
            var visibleFrameCount = chartRange.TheoreticalRange.Count * coeff;
            // фрейм, соответсвующий координате (начиная с левой видимой границы фреймов)
            var frameNoFromRange = chartRange.FrameRange.From + Convert.ToInt32(visibleFrameCount);

            // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 frames
            // becomes 2 and 3.5 becomes 4.
            return frameNoFromRange <= chartRange.FrameRange.To ? frameNoFromRange : chartRange.FrameRange.To;
        }

        public int GetFrameNoByCoord(double coordX, ChartRange chartRange, ChartSizes sizes)
        {
            if (coordX < sizes.Work.Left) return chartRange.FrameRange.From;
            if (coordX > sizes.Work.Right) return chartRange.FrameRange.To;

            // значение 0..1 - где по горизонтали находится координата
            var coeff = (coordX - sizes.Work.Left ) / sizes.Work.Width;

            // Unlike the method above, this one works through time. It starts at the first visible
            // frame's session time, adds the visible seconds for the fraction, and searches for
            // the frame at that time.
            var minTimeSec = _pack.Get(chartRange.FrameRange.From).SessionTime;
            // значение в секундах, которое реально будет отображаться в видимой области
            var visibleDuration = chartRange.VisibleDurationSec * coeff;        
        
            var frameNo = FindFrameNoByTime(minTimeSec + visibleDuration);

            return frameNo <= chartRange.FrameRange.To ? frameNo : chartRange.FrameRange.To;
        }

        /// <summary>
        /// Binary search over frames 0 to the pack's maximum, comparing each frame's session time
        /// relative to frame 0. It relies on session times never decreasing as the frame number
        /// rises.
        /// </summary>
        private int FindFrameNoByTime(double timeInSessionSec)
        {
            int lowIndex = 0;
            int highIndex = _pack.GetMaxFrameNo();

            double firstFrameTime = _pack.Get(0).SessionTime;

            while (lowIndex < highIndex)
            {
                int mid = lowIndex + (highIndex - lowIndex) / 2;
                double diff = _pack.Get(mid).SessionTime - firstFrameTime;

                if (diff > timeInSessionSec)
                    highIndex = mid - 1;
                else if (diff < timeInSessionSec)
                    lowIndex = mid + 1;
                else
                    return (mid);
            }

            // With no exact match, returns the index where the low and high bounds met or crossed.
            return (highIndex);
        }
    }
}
