/*
 * Computes a rectangle for each child view on a screen of a given size, with one view made Big.
 * Calc first promotes a Normal or Small view to Big when none is Big. It then places the Side
 * column at the left and the Bottom strip along the foot. The Big view goes against the right
 * edge. Normal views, with Small ones under them, go in the space between Side and Big; with no
 * Normal views, the Small views form a row below Big. getBigWidth and getBigHeight decide Big's
 * size, and the other placements measure from it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Golf.ChildViews;

// ReSharper disable RedundantIfElseBlock

namespace Golf.Tools.ViewArrange
{
    public class OneBigViewCoordinateCalculator : IViewCoordinateCalculator
    {
        public IEnumerable<ViewCoordinate> Calc(ChildViewByBuckets byBuckets, Size screen)
        {
            // Done first so that the has-Normal and has-Small checks below see the buckets after
            // one view has moved into Big.
            byBuckets = rearrange(byBuckets);
            var result = new List<ViewCoordinate>();
            if (byBuckets.Side.Any())
            {
                result.AddRange(fitSide(byBuckets, screen));
            }
            if (byBuckets.Bottom.Any())
            {
                result.AddRange(fitBottom(byBuckets, screen));
            }
            // Runs even when Big is still empty after rearrange, in which case it adds nothing.
            result.AddRange(fitBig(byBuckets, screen));
            if (byBuckets.Normal.Any())
            {
                result.AddRange(fitNormalAndSmall(byBuckets, screen));
            }
            else if (byBuckets.Small.Any())
            {
                result.AddRange(fitOnlySmall(byBuckets, screen));
            }
            return result;
        }

        private IEnumerable<ViewCoordinate> fitBig(ChildViewByBuckets byBuckets, Size screen)
        {
            // With a 1200 by 800 screen, no Side or Bottom and Normal views present, Big is 800 by
            // 800 at x 400, leaving x 0 to 400 for the Normal column; every Big view gets this
            // same rectangle.
            var width = getBigWidth(byBuckets, screen);
            var height = getBigHeight(byBuckets, screen);
            var bigSize = new Size(width, height);
            var locationX = screen.Width - width;
            foreach (var view in byBuckets.Big)
            {
                yield return new ViewCoordinate
                {
                    Size = bigSize,
                    Location = new Point(locationX, 0),
                    View = view
                };
            }
        }

        private IEnumerable<ViewCoordinate> fitSide(ChildViewByBuckets byBuckets, Size screen)
        {
            const int SIDE_WIDTH = 250;
            // Side stops above the Bottom strip when there is one, so the two do not overlap at
            // the lower left.
            var height = byBuckets.Bottom.Any() ? screen.Height - ArrangeViewSizes.BOTTOM_HEIGHT : screen.Height;
            var sideSize = new Size(SIDE_WIDTH, height);
            var locationY = 0;
            var locationX = 0;
            foreach (var view in byBuckets.Side)
            {
                yield return new ViewCoordinate
                {
                    Size = sideSize,
                    Location = new Point(locationX, locationY),
                    View = view
                };
                // Each further Side view is placed one full Side height lower.
                locationY += sideSize.Height;
            }
        }

        private IEnumerable<ViewCoordinate> fitBottom(ChildViewByBuckets byBuckets, Size screen)
        {
            const int BOTTOM_HEIGHT = 50;
            var width = screen.Width;
            var bottomeSize = new Size(width, BOTTOM_HEIGHT);
            // The strip sits at the foot of the screen, full width, starting at x 0.
            var locationY = screen.Height - BOTTOM_HEIGHT;
            var locationX = 0;
            foreach (var view in byBuckets.Bottom)
            {
                yield return new ViewCoordinate
                {
                    Size = bottomeSize,
                    Location = new Point(locationX, locationY),
                    View = view
                };
                locationY += bottomeSize.Height;
            }
        }

        private IEnumerable<ViewCoordinate> fitNormalAndSmall(ChildViewByBuckets byBuckets, Size screen)
        {
            const int SIDE_WIDTH = 250;
            // Space kept for the Small views, SMALL_MIN_SIZE each, stacked under the Normal ones.
            var smallHeight = ArrangeViewSizes.SMALL_MIN_SIZE * byBuckets.Small.Count;
            // Integer division by Normal.Count, which is nonzero because Calc calls this only when
            // Normal has views; a Big height of 800 with no Small and two Normal views gives 400
            // each.
            var height = (getBigHeight(byBuckets, screen) - smallHeight)/ byBuckets.Normal.Count;
            var bigWidth = getBigWidth(byBuckets, screen);
            // The column fills what Big and Side leave: in the example above, 1200 - 800 = 400.
            var normalWidth = byBuckets.Side.Any() ? screen.Width - bigWidth - SIDE_WIDTH : screen.Width - bigWidth;
            var normalSize = new Size(normalWidth, height);
            var locationY = 0;
            var locationX = byBuckets.Side.Any() ? SIDE_WIDTH : 0;
            foreach (var view in byBuckets.Normal)
            {
                yield return new ViewCoordinate
                {
                    Size = normalSize,
                    Location = new Point(locationX, locationY),
                    View = view
                };
                locationY += normalSize.Height;
            }

            // Small views take the Normal column's width and continue downward from where the last
            // Normal view ends.
            var smallSize = new Size(normalWidth, ArrangeViewSizes.SMALL_MIN_SIZE);
            foreach (var view in byBuckets.Small)
            {
                yield return new ViewCoordinate
                {
                    Size = smallSize,
                    Location = new Point(locationX, locationY),
                    View = view
                };
                locationY += smallSize.Height;
            }
        }

        private IEnumerable<ViewCoordinate> fitOnlySmall(ChildViewByBuckets byBuckets, Size screen)
        {
            var bigWidth = getBigWidth(byBuckets, screen);
            var bigHeight = getBigHeight(byBuckets, screen);
            var smallHeight = ArrangeViewSizes.SMALL_MIN_SIZE;
            // Small views split Big's width evenly in one row; the count is nonzero because Calc
            // calls this only when Small has views, and pixels left over by the integer division
            // stay unused.
            var width = bigWidth / byBuckets.Small.Count;
            // The row starts where Big ends, because getBigHeight shortened Big by SMALL_MIN_SIZE
            // for this case.
            var locationY = bigHeight;
            var locationX = byBuckets.Side.Any() ? ArrangeViewSizes.SIDE_WIDTH : 0;
            var smallSize = new Size(width, smallHeight);
            foreach (var view in byBuckets.Small)
            {
                yield return new ViewCoordinate
                {
                    Size = smallSize,
                    Location = new Point(locationX, locationY),
                    View = view
                };
                locationX += smallSize.Width;
            }
        }

        // really ugly but i have no idea how to do it pretty
        private ChildViewByBuckets rearrange(ChildViewByBuckets byBuckets)
        {
            // An existing Big view leaves the buckets as they are.
            if (byBuckets.Big.Any()) { return byBuckets; }
            if (byBuckets.Normal.Any())
            {
                // Promotes the first Normal view to Big: Normal [A, B] becomes Big [A] and Normal
                // [B].
                return new ChildViewByBuckets(
                    new List<IChildView> { byBuckets.Normal.First() },
                    byBuckets.Normal.Skip(1).ToList(),
                    byBuckets.Small,
                    byBuckets.Side,
                    byBuckets.Bottom);
            }
            // With no Normal views, the first Small view is promoted instead.
            if (byBuckets.Small.Any())
            {
                return new ChildViewByBuckets(
                    new List<IChildView> { byBuckets.Small.First() },
                    byBuckets.Normal,
                    byBuckets.Small.Skip(1).ToList(),
                    byBuckets.Side,
                    byBuckets.Bottom);
            }
            // Only Side and Bottom views can remain here, so there is no Big view to place.
            return byBuckets;
        }

        /// <summary>
        /// Big takes two thirds of the width left after Side when Normal views share the row, and
        /// all of it otherwise.
        /// </summary>
        private int getBigWidth(ChildViewByBuckets byBuckets, Size screen)
        {
            var hasSide = byBuckets.Side.Any();
            var hasSmall = byBuckets.Small.Any();
            var hasNormal = byBuckets.Normal.Any();
            if (hasSide)
            {
                if (hasNormal)
                {
                    return Convert.ToInt32((screen.Width - ArrangeViewSizes.SIDE_WIDTH) * 2.0 / 3.0);
                }
                if (hasSmall)
                {
                    return Convert.ToInt32(screen.Width - ArrangeViewSizes.SIDE_WIDTH);
                }
                return screen.Width - ArrangeViewSizes.SIDE_WIDTH;
            }
            if (hasNormal)
            {
                return Convert.ToInt32(screen.Width * 2.0/3.0);
            }
            if (hasSmall)
            {
                return Convert.ToInt32(screen.Width);
            }
            return screen.Width;
        }

        private int getBigHeight(ChildViewByBuckets byBuckets, Size size)
        {
            var hasBottom = byBuckets.Bottom.Any();
            var hasSmall = byBuckets.Small.Any();
            var hasNormal = byBuckets.Normal.Any();

            // Big stops above the Bottom strip and, when Small views form their own row (no Normal
            // views), also leaves SMALL_MIN_SIZE for that row.
            if (hasBottom)
            {
                if (hasSmall && !hasNormal)
                {
                    return Convert.ToInt32(size.Height - ArrangeViewSizes.BOTTOM_HEIGHT - ArrangeViewSizes.SMALL_MIN_SIZE);
                }
                return Convert.ToInt32(size.Height - ArrangeViewSizes.BOTTOM_HEIGHT);
            }
            if (hasSmall && !hasNormal)
            {
                return Convert.ToInt32(size.Height - ArrangeViewSizes.SMALL_MIN_SIZE);
            }
            return size.Height;
        }
    }
}
