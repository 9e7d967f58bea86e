/*
 * Carries a Range payload under the fixed CHART_VISIBLE_DURATION_CHANGED code. Unlike the struct
 * acts, this is a class, so every holder shares one instance and its settable Range.
 */
using System;
using _Acts_ = BrisaVo.App.Acts;
using _Models_ = BrisaVo.App.Models;

namespace Golf.Bl.Acts
{
    public class ChangeChartVisibleDurationAct : _Acts_.IAct
    {
        public string Code => Act.CHART_VISIBLE_DURATION_CHANGED;
        public _Models_.Range Range { get; set; }

        public ChangeChartVisibleDurationAct(_Models_.Range range)
        {
            Range = range;
        }

        public override string ToString()
        {
            return $"{Code} {Range}";
        }
    }
}
