/*
 * Computes the frame window a chart displays and stores it in a ChartRange that is passed back in
 * on the next call. Calc first applies any requested shift to the previous window, then picks a
 * recording or review rule for the frame range, derives the matching session-time span, and scales
 * the range to the frame count the full visible duration would cover. Frame times and the total
 * frame count come from the formula pack, and a frame rate estimated from the last frame's session
 * time turns second offsets into frame counts.
 */
using Golf.Bl.Formula;
using Golf.Bl.Sessions;
using BrisaVo.App.Extensions;
using BrisaVo.App.Models;
using System;
using Range = BrisaVo.App.Models.Range;

namespace Golf.Chart.Balance
{
    public class ChartRangeCalculator
    {
        private readonly IFormulaPack _pack;
        /// <summary>
        /// Fraction of the visible duration used as an edge margin: review mode moves the window
        /// when the current frame comes within this share of either edge, and recording mode covers
        /// the remaining share.
        /// </summary>
        private const double UN_TOUCHABLE_PART = 0.1;
        public ChartRangeCalculator(IFormulaPack formulaPack)
        {
            _pack = formulaPack;
        }

        /// <summary>
        /// Mutates and returns the same ChartRange instance. The shift must run before CalcRange,
        /// because review mode builds on old.FrameRange; the current frame number and duration are
        /// stored only after the range has been computed from the previous state.
        /// </summary>
        public ChartRange Calc(CalcChartPositionArgs args, ChartRange old)
        {
            old = CalcShift(args, old);
            Range range = CalcRange(args, old);
            Range theoreticalRange = CalcTheoreticalRange(range, args.VisibleDurationSec);

            old.CurrentFrameNo = args.CurrentFrameNo;
            old.VisibleDurationSec = args.VisibleDurationSec;
            old.FrameRange = range;
            old.TimeRange = GetTimeRange(range);
            old.TheoreticalRange = theoreticalRange;
            return old;
        }

        private RangeD GetTimeRange(Range frameRange)
        {
            // The time span is the session times of the first and last frames of the range, both
            // read from the pack.
            return new RangeD(_pack.Get(frameRange.From).SessionTime, _pack.Get(frameRange.To).SessionTime);
        }

        /// <summary>
        /// Считает фактический range (range, если бы все фреймы отображались равномерно)
        /// </summary>
        /// <param name="realRange"></param>
        /// <param name="visibleDurationSec"></param>
        /// <returns></returns>
        private Range CalcTheoreticalRange(Range realRange, double visibleDurationSec)
        {
            if (realRange.IsEmpty)
            {
                return Range.Empty;
            }

            //длительность фреме, которое нарисовано
            double realDurationSec = _pack.GetByFrameNoOrLast(realRange.To).SessionTime - _pack.Get(realRange.From).SessionTime;
            // A zero time span between the range ends would make the ratio below divide by zero,
            // so it also yields an empty range.
            if (realDurationSec.IsZero())
            {
                return Range.Empty;
            }

            // The ratio stretches the frame count to the whole visible duration. Example: if Count
            // is 100 and the drawn frames span 5 s of a 10 s view, the ratio is 2 and To becomes
            // From + 199.
            double ratio = visibleDurationSec / realDurationSec; //или 2 умножить на соотношение. Зависит от того, по честному нужно делить, или грубо
            int to = realRange.From + Convert.ToInt32(realRange.Count * ratio) - 1;
            return new Range(realRange.From, to);
        }

        /// <summary>
        /// Делает сдвиг (Shift) влево/вправо. Оставляет размер и количество кадров и длительность видимой области неизменными. Не разрешает уйти в отрицательные кадры
        /// </summary>
        /// <param name="args">агрументы</param>
        /// <param name="old">состояние перед сдвигом</param>
        /// <returns></returns>
        private static ChartRange CalcShift(CalcChartPositionArgs args, ChartRange old)
        {
            // A zero shift leaves the previous window untouched.
            if (args.Shift == 0)
            {
                return old;
            }

            Range newFrameRange = new Range(old.FrameRange.From + args.Shift, old.FrameRange.To + args.Shift);
            // Shifting past frame 0 pins the start at 0 and keeps the width: 5..25 shifted by -10
            // gives -5..15, then 0..20.
            if (newFrameRange.From < 0)
            {
                newFrameRange = new Range(0, newFrameRange.To - newFrameRange.From);
            }

            old.FrameRange = newFrameRange;
            return old;
        }

        private Range CalcRange(CalcChartPositionArgs args, ChartRange old)
        {
            if (args.PlayerStatus == PlayerStatus.Recording)
            {
                return CalcFrameRangeForRecording(args.CurrentFrameNo, args.VisibleDurationSec);
            }

            return CalcFrameRangeForReview(args.CurrentFrameNo, args.VisibleDurationSec, old);
        }

        /// <summary>
        /// Estimates frames per second as the last frame number divided by its session time.
        /// Returns 0 when there are no frames, the last frame is missing, its time equals -1, or
        /// its time is 0 so the division gives infinity; a rate of 0 turns every frame shift below
        /// into 0.
        /// </summary>
        private double CalcFps()
        {
            int lastFrameNo = _pack.GetMaxFrameNo();
            if (lastFrameNo < 1)
            {
                return 0;
            }

            var lastFrame = _pack.Get(lastFrameNo);
            if (lastFrame == null)
            {
                return 0;
            }

            double lastSessionTime = lastFrame.SessionTime;
            if (lastSessionTime == -1)
            {
                return 0;
            }

            double fps = lastFrameNo / lastSessionTime;
            return double.IsInfinity(fps) ? 0 : fps;
        }
        /// <summary>
        /// Вычисляет visible range кадров на chart в режиме Review/Play. 
        /// Correction - небольшой отступ справа/слева, при пересечении которого, видимая облать смещается.
        /// </summary>
        /// <param name="currentFrameNo">текущий frame no</param>
        /// <param name="visibleDurationSec">длительность видимой части</param>
        /// <param name="old">старое состояние</param>
        /// <returns></returns>
        public Range CalcFrameRangeForReview(int currentFrameNo, double visibleDurationSec, ChartRange old)
        {
            // Example: a 10 s view gives a 1 s margin at each edge.
            double correction = visibleDurationSec * UN_TOUCHABLE_PART; //нечувствительная часть для вычисления, если current вышел за пределы       
            int maxFrameNo = _pack.GetMaxFrameNo(); //всего кадров
            // A negative maximum frame number returns the default range.
            if (maxFrameNo < 0)
            {
                return default(Range); //пустой chart
            }

            int from = old.FrameRange.From;
            double fromSec = _pack.Get(from).SessionTime;

            // The previous end is clamped to the last existing frame number.
            int to = Math.Min(maxFrameNo, old.FrameRange.To);
            double toSec = _pack.Get(to).SessionTime;

            double currentFrameSec = _pack.Get(currentFrameNo).SessionTime;
            double fps = CalcFps();

            //Поправка 1)->
            //Даже если старое интервал кадров по-прежнему покрывает текущий кадр, с учетом длительности интервала, нового current frame может не быть видно, т.к. мы прошли корректирующие интервал
            //Сдвигаем интервал
            if (currentFrameSec - fromSec < correction && from > 0)
            {
                // Step 1: the current frame lies within the margin of the window start and the
                // start can still move, so the start moves left by the missing part of the margin
                // in frames, never below 0. Example: margin 1 s, current 0.4 s after the start, 30
                // fps gives (1 - 0.4) * 30 = 18 frames.
                int shiftFrames = Convert.ToInt32((correction - (currentFrameSec - fromSec)) * fps);
                //передвигаем в начало
                if (from - shiftFrames < 0)
                {
                    from = 0;
                }
                else
                {
                    from = from - shiftFrames;
                }

                fromSec = _pack.Get(from).SessionTime;
            }

            // The same rule at the other edge: within the margin of the window end, the end moves
            // right by the missing margin in frames, capped at the last frame.
            if (toSec - currentFrameSec < correction && to < maxFrameNo)
            {
                int shiftFrames = Convert.ToInt32((correction - (toSec - currentFrameSec)) * fps);
                //передвигаем в конец
                if (to + shiftFrames > maxFrameNo)
                {
                    to = maxFrameNo;
                }
                else
                {
                    to = to + shiftFrames;
                }

                toSec = _pack.Get(to).SessionTime;
            }
            //<-Поправка 1)

            //Поправка 2)->
            //Если старый интервал меньше visibleDurationSec, то растягиваем за пределы.
            //Сдвигаем интервал или убираем пробел справа, или слева
            if (toSec - fromSec < visibleDurationSec && to < maxFrameNo)
            {
                // Step 2: the window spans less time than the visible duration, so the end first
                // grows by the missing seconds in frames, up to the last frame. Example: 7 s shown
                // of a 10 s view at 30 fps adds 90 frames.
                int shiftFrames = Convert.ToInt32((visibleDurationSec - (toSec - fromSec)) * fps);
                if (to + shiftFrames < maxFrameNo)
                {
                    to = to + shiftFrames;
                }
                else
                {
                    to = maxFrameNo;
                }

                toSec = _pack.Get(to).SessionTime;
            }

            // If the end reached the last frame and the window is still short, the start moves
            // left by the remaining shortfall, never below 0.
            if (toSec - fromSec < visibleDurationSec && from > 0)
            {
                int shiftFrames = Convert.ToInt32((visibleDurationSec - (toSec - fromSec)) * fps);

                if (from - shiftFrames < 0)
                {
                    from = 0;
                }
                else
                {
                    from = from - shiftFrames;
                }

                fromSec = _pack.Get(from).SessionTime;
            }
            //<-Поправка 2)


            //Поправка 3)->
            //Исключаем слишком большую длительность frameRange из-за Shift
            if (toSec - fromSec > visibleDurationSec)
            {
                // Step 3: a window longer than the visible duration, as a shift can leave it, is
                // trimmed. The end is cut back to the later of current time plus margin or start
                // plus visible duration, so neither the margin after the current frame nor the
                // full duration is lost.
                if (toSec - currentFrameSec > correction)
                {
                    //уменьшаем длительность после current 
                    double variant = currentFrameSec + correction;
                    double required = fromSec + visibleDurationSec;
                    int shiftFrames = Convert.ToInt32((toSec - Math.Max(variant, required)) * fps);
                    to = to - shiftFrames;
                    toSec = _pack.Get(to).SessionTime;
                }

                // If still too long, the start moves right to the earlier of current time minus
                // margin or end minus visible duration.
                if (toSec - fromSec > visibleDurationSec && currentFrameSec - fromSec > correction)
                {
                    double variant = currentFrameSec - correction;
                    double required = toSec - visibleDurationSec;
                    int shiftFrames = Convert.ToInt32((Math.Min(variant, required) - fromSec) * fps);
                    from = from + shiftFrames;
                }
            }
            //<-Поправка 3)

            return new Range(from, to);
        }

        private Range CalcFrameRangeForRecording(int currentFrameNo, double visibleDurationSec)
        {
            // Recording keeps the current frame at the right edge, and the window holds as many
            // frames as 90% of the visible duration takes at the estimated rate.
            double correction = visibleDurationSec * (1 - UN_TOUCHABLE_PART); //вместо correction - нужна только длительность visibleDurationSec, но для надежности добавим 10%      
            double fps = CalcFps();
            int visibleFrames = Convert.ToInt32(correction * fps);
            // Example: 10 s at 30 fps gives 270 frames; at frame 100 the start would be -170 and
            // is clamped, giving 0..100.
            int from = currentFrameNo - visibleFrames;
            if (from < 0)
            {
                from = 0;
            }

            return new Range(from, currentFrameNo);
        }
    }
}
