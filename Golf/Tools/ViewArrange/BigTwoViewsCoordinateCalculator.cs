/*
 * Lays out child views with a top row of big views and, below it, one row holding the small and
 * normal views. The big row's height depends on what else is present, and the lower row starts at
 * that height, so the rows never overlap. Side and Bottom views get no coordinates here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Golf.ChildViews;

namespace Golf.Tools.ViewArrange
{
    public class BigTwoViewsCoordinateCalculator : IViewCoordinateCalculator
    {
        public IEnumerable<ViewCoordinate> Calc(ChildViewByBuckets byBuckets, Size screen)
        {
            var result = new List<ViewCoordinate>();
            result.AddRange(fitBig(byBuckets, screen));
            if (byBuckets.Normal.Any())
            {
                result.AddRange(fitNormalAndSmall(byBuckets, screen));
            }
            else if(byBuckets.Small.Any())
            {
                result.AddRange(fitOnlySmall(byBuckets, screen));
            }

            return result;
        }

        /// <summary>
        /// Each big view is half the screen wide and placed left to right, so two of them fill the
        /// width. With 1200x900 and normal views present, they are 600x600 at (0,0) and (600,0).
        /// </summary>
        private IEnumerable<ViewCoordinate> fitBig(ChildViewByBuckets byBuckets, Size size)
        {
            var width = size.Width/2;
            var height = getBigHeight(byBuckets, size);
            var bigSize = new Size(width, height);

            var locationX = 0;

            foreach (var view in byBuckets.Big)
            {
                yield return new ViewCoordinate
                {
                    Size = bigSize,
                    Location = new Point(locationX, 0),
                    View = view
                };

                locationX += bigSize.Width;
            }
        }

        private IEnumerable<ViewCoordinate> fitNormalAndSmall(ChildViewByBuckets byBuckets, Size size)
        {
            var bigHeight = getBigHeight(byBuckets, size);
            var height = size.Height - bigHeight;

            // Small views keep their minimum width and normal views share the rest. For width 1200
            // with two small views and one normal view, the small views are 200 wide at x 0 and
            // 200, and the normal view is 800 wide at x 400. Integer division drops any leftover
            // pixels.
            var smallWidth = ArrangeViewSizes.SMALL_MIN_SIZE*byBuckets.Small.Count;
            var width = (size.Width - smallWidth) / byBuckets.Normal.Count;
            var normalSize = new Size(width, height);

            var locationY = bigHeight;
            var locationX = 0;

            var smallSize = new Size(ArrangeViewSizes.SMALL_MIN_SIZE, height);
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

            foreach (var view in byBuckets.Normal)
            {
                yield return new ViewCoordinate
                {
                    Size = normalSize,
                    Location = new Point(locationX, locationY),
                    View = view
                };

                locationX += normalSize.Width;
            }
        }

        private IEnumerable<ViewCoordinate> fitOnlySmall(ChildViewByBuckets byBuckets, Size size)
        {
            var bigHeight = getBigHeight(byBuckets, size);
            var height = size.Height - bigHeight;

            // Without normal views, the small views split the full width evenly.
            var smallWidth = size.Width / byBuckets.Small.Count;

            var locationY = bigHeight;
            var locationX = 0;

            var smallSize = new Size(smallWidth, height);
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

        /// <summary>
        /// Sets the big row height. It is two thirds of the screen when normal views exist (900
        /// gives 600). Otherwise, if small views exist, it is the height minus the small minimum,
        /// leaving room for one small row. If neither exists, it is the whole screen height.
        /// </summary>
        private int getBigHeight(ChildViewByBuckets byBuckets, Size size)
        {
            if (byBuckets.Normal.Any())
            {
                return Convert.ToInt32(size.Height * 2.0/3.0);
            }
            if (byBuckets.Small.Any())
            {
                return Convert.ToInt32(size.Height - ArrangeViewSizes.SMALL_MIN_SIZE);
            }
            return size.Height;
        }
    }
}
