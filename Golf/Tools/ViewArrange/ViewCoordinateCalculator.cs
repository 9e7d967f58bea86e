/*
 * Entry point for layout. It drops null views and throws a MexException if none remain. It then
 * buckets the views and hands them to a calculator chosen by the number of Big views.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Golf.ChildViews;
using BrisaVo.App.Extensions;
using BrisaVo.SDK.Exceptions;

namespace Golf.Tools.ViewArrange
{
    public class ViewCoordinateCalculator
    {
        public IEnumerable<ViewCoordinate> Calc(IEnumerable<IChildView> views, Size screen)
        {
            var list = views.Where(x => x != null).ToList();

            if (list.IsEmpty())
            {
                throw new MexException(ErrorCode.InvalidKey, "At least one form based painter should be presented.");
            }

            var calculator = getCalculator(list);
            var buckets = new ChildViewByBuckets(list);
            return calculator.Calc(buckets, screen);
        }

        private IViewCoordinateCalculator getCalculator(IEnumerable<IChildView> painters)
        {
            // Exactly two Big views select the two-big layout. Zero, one, or three or more Big
            // views fall back to the one-big calculator.
            if (painters.Count(x=>x.Proportion == ChildViewProportion.Big) == 2)
            {
                return new BigTwoViewsCoordinateCalculator();
            }
            return new OneBigViewCoordinateCalculator();
        }
    }
}
