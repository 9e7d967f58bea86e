/*
 * Groups child views by their Proportion into the five buckets that the layout calculators read.
 */
using System.Collections.Generic;
using System.Linq;
using Golf.ChildViews;

namespace Golf.Tools.ViewArrange
{
    public class ChildViewByBuckets
    {
        /// <summary>
        /// Keeps the given lists as they are, without filtering or sorting them.
        /// </summary>
        public ChildViewByBuckets(
            IList<IChildView> big, 
            IList<IChildView> normal,
            IList<IChildView> small,
            IList<IChildView> side,
            IList<IChildView> bottom)
        {
            Big = big;
            Normal = normal;
            Small = small;
            Side = side;
            Bottom = bottom;
        }

        /// <summary>
        /// Puts each view into the bucket matching its Proportion, ordered by SortIndex. A view
        /// whose Proportion matches none of the five lands in no bucket.
        /// </summary>
        public ChildViewByBuckets(IList<IChildView> painters)
        {
            Big = getByProportion(painters, ChildViewProportion.Big);
            Normal = getByProportion(painters, ChildViewProportion.Normal);
            Small = getByProportion(painters, ChildViewProportion.Small);
            Side = getByProportion(painters, ChildViewProportion.Side);
            Bottom = getByProportion(painters, ChildViewProportion.Bottom);
        }

        public IList<IChildView> Big { get; }

        public IList<IChildView> Normal { get; }

        public IList<IChildView> Small { get; }

        public IList<IChildView> Side { get; }

        public IList<IChildView> Bottom { get; }

        private IList<IChildView> getByProportion(IEnumerable<IChildView> painters, ChildViewProportion proportion)
        {
            // OrderBy is stable, so views with equal SortIndex keep their input order. ToList
            // makes a fresh list for each bucket.
            return painters
                .Where(x => x.Proportion == proportion)
                .OrderBy(x => x.SortIndex)
                .ToList();
        }

        public bool IsAnyNormalOrSmall()
        {
            return Normal.Any() || Small.Any();
        }
    }
}
