/*
 * Contract for turning bucketed child views and a screen size into view placements.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Golf.Tools.ViewArrange
{
    public interface IViewCoordinateCalculator
    {
        IEnumerable<ViewCoordinate> Calc(ChildViewByBuckets byBuckets, Size screen);
    }
}
