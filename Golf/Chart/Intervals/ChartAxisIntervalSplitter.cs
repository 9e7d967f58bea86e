/*
 * Splits a value range into evenly spaced axis ticks for an axis of a given pixel length. CalcArgs
 * picks a major step from the candidate steps so the number of major ticks comes close to an ideal
 * count that grows with the pixel length. It cuts that step into five minor steps and finds the
 * first minor-step multiple at or above the minimum, along with its pixel offset. Split then walks
 * the minor ticks from there, flags those on a major-step multiple, and labels only those, with
 * decimals chosen from the major step.
 */
namespace Golf.Chart.Intervals {

    using System;
    using System.Collections.Generic;
    using System.Linq;


    using BrisaVo.App.Extensions;

    public class ChartAxisIntervalSplitter : IChartAxisIntervalSplitter {

        private const int MINOR_STEPS_COUNT_IN_MAJOR_STEP = 5;

        public IList<ChartAxisInterval> Split(double minValue, double maxValue, int screenSize, double[] distributors)
        {
            var result = new List<ChartAxisInterval>();

            // A zero range returns an empty list, because every step below divides by the range.
            if ((maxValue - minValue).IsZero())
                return result;

            var args = CalcArgs(minValue, maxValue, screenSize, distributors);
            string labelStrFormat = GetLabelStringFormat(args.ValueMajorStep);

            // For example, a range of 0..100 over 500 px with candidates 10, 20, 50 picks a major
            // step of 20 and a minor step of 4, giving 25 minor steps 20 px apart. The ticks run
            // 0, 4, 8 … 100, with labels at 0, 20, 40, 60, 80 and 100.
            for (int number = 0; number <= args.MinorStepsCount; number++)
            {
                double value = args.ShiftValue + args.ValueMinorStep * number;
                // The loop stops once a tick would pass the maximum, which can happen when the
                // first tick is shifted up from a minimum that is not a step multiple.
                if (value > maxValue)
                    break;

                double position = args.ShiftPosition + args.PositionStep * number;

                // A tick is major when its value matches the nearest multiple of the major step,
                // found with Math.Round.
                bool isMajor = (value - Math.Round(value / args.ValueMajorStep) * args.ValueMajorStep).IsZero();

                result.Add(Create(isMajor, value.ToString(labelStrFormat), position));
            }

            return result;
        }

        /// <summary>
        /// Minor ticks get an empty label, and the pixel position is rounded half away from zero,
        /// so 12.5 becomes 13.
        /// </summary>
        private ChartAxisInterval Create(bool isMajor, string label, double position)
        {
            return new ChartAxisInterval
            {
                IsMajor = isMajor,
                Label = isMajor ? label : "",
                PositionInPx = Convert.ToInt32(Math.Round(position, MidpointRounding.AwayFromZero))
            };
        }

        private ChartIntervalArgs CalcArgs(double minValue, double maxValue, int screenSize, double[] distributors)
        {
            int idealMajorStepsCount = GetIdealMajorStepsCount(screenSize);

            double valueRange = maxValue - minValue;
            //* Подбираем наиболее подходящий шаг (на глаз)
            double valueMajorStep = FindDistributor(valueRange, distributors, idealMajorStepsCount);
            // делим на 5 - т.к. ранее мы уже посчитали отрезок, который соответсвует большой шкале (крупной риске); внутри этого отрезка есть еще 4 риски
            double valueMinorStep = valueMajorStep / MINOR_STEPS_COUNT_IN_MAJOR_STEP;
            // кол-во всех рисок от мин до макс - на основе него рассчитаем совпадающие с большими рисками
            int minorStepsCount = (int)Math.Truncate(valueRange / valueMinorStep);

            //* Рассчитаем первый шаг (сдвиг), который будет попадать на радикс
            double initValueMinorStep = valueMajorStep / MINOR_STEPS_COUNT_IN_MAJOR_STEP;
            // сдвиг рассчитывается так, чтобы совпадать с последним минимальным шагом
            double shiftValue = Math.Ceiling(minValue / initValueMinorStep) * initValueMinorStep;

            //* Соотнесем координату с расчитанным минимальным шагом
            double positionStep = screenSize / valueRange * valueMinorStep;
            // позиция сдвигается так же как сдвигается значение
            double shiftPosition = CalcPositionShift(minValue, shiftValue, initValueMinorStep, positionStep);

            // With minimum 3, minor step 4 and 20 px per minor step, the first tick is the value
            // 4, placed 5 px from the axis start, since (4 - 3) / 4 × 20 = 5.
            return new ChartIntervalArgs
            {
                MinorStepsCount = minorStepsCount,
                ValueMinorStep = initValueMinorStep,
                ValueMajorStep = initValueMinorStep * MINOR_STEPS_COUNT_IN_MAJOR_STEP,
                PositionStep = positionStep,
                ShiftValue = shiftValue,
                ShiftPosition = shiftPosition
            };
        }

        /// <summary>
        /// Walks the candidates in the given order, keeping the last one that still gives at least
        /// the ideal major-tick count. At the first candidate that gives fewer, it returns
        /// whichever of the two is closer to the ideal, and a tie takes the later one. If none
        /// gives fewer, the last (largest) candidate is returned, and an empty array makes Last throw.
        /// </summary>
        private double FindDistributor(double valueRange, double[] distributors, int idealGroupsCount)
        {
            double prevDist = 0;
            double prevDiff = double.MaxValue;

            foreach (double dist in distributors)
            {
                // 1. вычисляем сколько будет больших рисок - если будем использовать данный дистрибутор
                double currDiff = valueRange / dist - idealGroupsCount;

                if (currDiff < 0)
                {
                    // 2. если разница оказалась отрицательной - дистрибутор не подходит - берем предыдущий расчитанный
                    if (Math.Abs(currDiff) > Math.Abs(prevDiff))
                        return (prevDist);
                    else
                        return (dist);
                }

                // 3. перезапоминаем расчитанный дистрибутор и разницу в рисках
                prevDiff = currDiff;
                prevDist = dist;
            }

            return distributors.Last();
        }

        private double CalcPositionShift(double minValue, double shiftValue, double valueMinorStep, double positionStep)
        {
            return (shiftValue - minValue) / valueMinorStep * positionStep;
        }

        private string GetLabelStringFormat(double valueMajorStep)
        {
            // A major step of 0.05 gives N2, so labels read 0.05, 0.10 and so on.
            if (valueMajorStep < 0.001)
                return "N4";
            if (valueMajorStep < 0.01)
                return "N3";
            if (valueMajorStep < 0.1)
                return "N2";
            if (valueMajorStep < 1)
                return "N1";
            return "N0";
        }

        // ideal number of steps for different width of screen
        // like 200 px - 1 step; 400 - 2 steps
        private int GetIdealMajorStepsCount(double screenSize)
        {
            // Bounds are exclusive upper limits, so a 400 px axis falls in the under-600 band and
            // gets four major ticks.
            if (screenSize < 200)
                return 1;
            if (screenSize < 400)
                return 2;
            if (screenSize < 600)
                return 4;
            if (screenSize < 800)
                return 6;
            if (screenSize < 1000)
                return 8;
            if (screenSize < 1200)
                return 10;
            if (screenSize < 1400)
                return 12;
            if (screenSize < 1600)
                return 14;
            return 16;
        }
    }
}
