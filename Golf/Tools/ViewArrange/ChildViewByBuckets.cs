using System.Collections.Generic;
using System.Linq;
using Golf.ChildViews;

namespace Golf.Tools.ViewArrange
{
    public class ChildViewByBuckets
    {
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

        public ChildViewByBuckets(IList<IChildView> painters)
        {
            Big = getFeatures(painters, ChildViewProportion.Big);
            Normal = getFeatures(painters, ChildViewProportion.Normal);
            Small = getFeatures(painters, ChildViewProportion.Small);
            Side = getFeatures(painters, ChildViewProportion.Side);
            Bottom = getFeatures(painters, ChildViewProportion.Bottom);
        }

        public IList<IChildView> Big { get; }

        public IList<IChildView> Normal { get; }

        public IList<IChildView> Small { get; }

        public IList<IChildView> Side { get; }

        public IList<IChildView> Bottom { get; }

        private IList<IChildView> getFeatures(IEnumerable<IChildView> painters, ChildViewProportion proportion)
        {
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
