/*
 * Turns the formula frames in a chart range into screen points for the left and right balance
 * series, plus the current-frame line and axis ranges. Two flags choose the mapping: _usePutterY
 * fixes the reported vertical axis at MAX_PUTTER_Y, and _useTotalForce switches from per-frame
 * dispersion values to fixed total-force values. The constructor, SetUsePutterY, ChangeScaleY and
 * ChangeTypeChart set these flags. Every later Calc uses their latest values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Golf.Acts;
using Golf.Bl.Formula;
using Golf.Extensions;
using Golf.Model;
using Golf.Paint;

namespace Golf.Chart.Balance
{
    public class BalanceChartDataCalculator
    {
        /// <summary>
        /// Percent scale: a value of MAX_Y maps to the full work-area height in GetY.
        /// </summary>
        private const int MAX_Y = 100;
        private const int MAX_PUTTER_Y = 20000;
        private readonly IFormulaPack _pack;
        private bool _usePutterY;
        private bool _useTotalForce;

        public BalanceChartDataCalculator(IFormulaPack formulaPack, int productId, bool useCalibrationSession)
        {
            _pack = formulaPack;
            _useTotalForce = false;
            // Product 18 takes the putter scale from useCalibrationSession, and every other
            // product starts without it.
            if (productId == 18)
            {
                if (useCalibrationSession)
                {
                    _usePutterY = true;
                }
                else
                {
                    _usePutterY = false;
                }

                return;
            }

            _usePutterY = false;
        }

        /// <summary>
        /// maxAxeY is not used here. Example: with a work height of 400 the scale is 4, so a left
        /// index of 25 becomes 100 px above the bottom.
        /// </summary>
        protected virtual Tuple<double, double> GetY(IFormulaFrame formulaFrame, ChartSizes sizes, int maxAxeY)
        {
            var scaleY = sizes.Work.Height / MAX_Y;
            return new Tuple<double, double>(formulaFrame.DispersionIndexLeft * scaleY,
                formulaFrame.DispersionIndexRight * scaleY);
        }

        /// <summary>
        /// Ignores the frame: left is always the full work height and right is always zero.
        /// </summary>
        protected virtual Tuple<double, double> GetYTotalForce(IFormulaFrame formulaFrame, ChartSizes sizes, int maxAxeY)
        {
            var scaleY = sizes.Work.Height / MAX_Y;
            return new Tuple<double, double>(MAX_Y * scaleY, 0 * scaleY);
        }

        public void SetUsePutterY(bool usePutterY)
        {
            _usePutterY = usePutterY;
        }

        public void ChangeScaleY(ChartChangeScaleYCommand act)
        {
            if (act.UseDefault)
            {
                _usePutterY = false;
                return;
            }

            _usePutterY = true;
        }

        /// <summary>
        /// Two hands gives the per-frame dispersion values, and any other choice gives the fixed
        /// total-force pair.
        /// </summary>
        public void ChangeTypeChart(ChartChangeTypeChartCommand act)
        {
            if (act.UseTwoHands)
            {
                _useTotalForce = false;
                return;
            }

            _useTotalForce = true;
        }

        /// <summary>
        /// Rounds the axis up to a 10000 step and keeps at least 7500 of headroom. Example: 23000
        /// gives 30000, but 30000 - 23000 = 7000 &lt; 7500, so the result is 40000. 21000 gives
        /// 30000, and anything under 20000 gives 20000.
        /// </summary>
        public int CalcMaxAxeY(int maxY)
        {
            if (_usePutterY) return MAX_PUTTER_Y;

            if (maxY < MAX_PUTTER_Y) return MAX_PUTTER_Y;

            var result = maxY - maxY % 10000 + 10000;
            if (result - maxY < 7500)
                result += 10000;
            return result;
        }

        /// <summary>
        /// Returns null when the range holds no frames, so callers must handle a missing chart.
        /// </summary>
        public ChartData Calc(ChartSizes sizes, ChartRange range, Student student)
        {
            var scaleX = sizes.Work.Width / range.VisibleDurationSec;
            var maxAxeY = CalcMaxAxeY(_pack.GetBothMax());
            var framesFromRangeArray = _pack.Get(range.FrameRange).ToArray();
            var frameCount = framesFromRangeArray.Length;
            if (frameCount == 0)
            {
                return null;
            }

            var currentFrame = 0;
            var leftPoints = new List<Point>();
            var rightPoints = new List<Point>();
            bool stop = false;
            // X positions are measured from the first frame's time, so the range always starts at
            // the left edge.
            var startTime = framesFromRangeArray[0].SessionTime;
            double currentFrameX;
            double x;
            for (; currentFrame < frameCount; currentFrame++)
            {
                x = (framesFromRangeArray[currentFrame].SessionTime - startTime) * scaleX;
                // The first frame past the right edge is pinned to the edge. The loop then stops,
                // so at most one clamped point is added.
                if (x > sizes.Work.Width)
                {
                    x = sizes.Work.Width;
                    stop = true;
                }

                x += sizes.Work.Left;

                Tuple<double, double> ys;
                if (_useTotalForce)
                {
                    ys = GetYTotalForce(framesFromRangeArray[currentFrame], sizes, maxAxeY);
                }
                else
                {
                    ys = GetY(framesFromRangeArray[currentFrame], sizes, maxAxeY);
                }

                // Screen Y grows downward, so Max against Top keeps any value above 100% from
                // leaving the work area.
                leftPoints.Add(new Point(x, Math.Max(sizes.Work.Bottom - ys.Item1, sizes.Work.Top)));
                rightPoints.Add(new Point(x, Math.Max(sizes.Work.Bottom - ys.Item2, sizes.Work.Top)));
                if (stop)
                {
                    break;
                }
            }

            // The current-frame line uses the same time-to-pixel scale as the series points.
            var currentFrameTime = GetCurrentFrameTime(framesFromRangeArray, range);
            currentFrameX = sizes.Work.Left + (currentFrameTime) * scaleX;
            return new ChartData
            {
                PercentRange = new BrisaVo.App.Models.RangeD(0, maxAxeY),
                TimeRange = new BrisaVo.App.Models.RangeD(startTime, startTime + range.VisibleDurationSec),
                Left = leftPoints,
                Right = rightPoints,
                FormulaData = framesFromRangeArray,
                ScaleX = scaleX,
                CurrentFrame = new LinePoints(
                    currentFrameX, sizes.Work.Top,
                    currentFrameX, sizes.Work.Bottom)
            };
        }

        /// <summary>
        /// Maps the absolute current frame number to an index in this range's array. Example: From
        /// 100 and CurrentFrameNo 130 give index 30. An index past the end is pulled back to the
        /// last frame.
        /// </summary>
        private double GetCurrentFrameTime(IFormulaFrame[] frames, ChartRange range)
        {
            var index = range.CurrentFrameNo - range.FrameRange.From;
            if (index >= frames.Length)
            {
                index = frames.Length - 1;
            }

            return frames[index].SessionTime - frames[0].SessionTime;
        }
    }
}
