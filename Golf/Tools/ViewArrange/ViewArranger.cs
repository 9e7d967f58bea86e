/*
 * Lays out the visible child views of a canvas. It sorts them and looks up a saved layout under a
 * key built from those views. The saved layout is reused if it was made for the same canvas size;
 * otherwise a new one is calculated and saved. Each view then receives its size and location.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Controls;
using Golf.ChildViews;
using BrisaVo.App.Extensions;
using BrisaVo.Model;

namespace Golf.Tools.ViewArrange
{
    public class ViewArranger
    {
        private readonly ViewCoordinateCalculator _calculator;
        private readonly ViewArrangerRepository _repository;

        public ViewArranger
        (
            ViewCoordinateCalculator calculator,
            ViewArrangerRepository repository
        )
        {
            _calculator = calculator;
            _repository = repository;
        }

        public void Arrange(IList<IChildView> views, Canvas parent, bool forceUpdate)
        {
            // An empty list stops here; the visibility filter is applied only after this check.
            if (views.IsEmpty()) { return; }

            // ActualWidth and ActualHeight are rounded to whole pixels, and this size must equal
            // the saved ParentSize for a saved layout to be used.
            var parentSize = new Size(Convert.ToInt32(parent.ActualWidth), Convert.ToInt32(parent.ActualHeight));

            views = views
                .Where(isVisible)
                .ToList();

            // ToList runs the lazy getCoordinates, which is where a new layout is calculated and
            // saved.
            getCoordinates(views, forceUpdate, parentSize)
                .ToList()
                .ForEach(x => { x.View.ChangeSizeLocation(x.ToSizeLocation()); });
        }

        private IEnumerable<ViewCoordinate> getCoordinates(IList<IChildView> views, bool forceUpdate, Size parentSize)
        {
            // This order must match the order calcCoordinates gives the calculated list, because
            // the views and the rectangles are paired by index below.
            views = views
                .OrderBy(x => x.Proportion)
                .ThenBy(x => x.SortIndex)
                .ToList();
            var generalKey = _repository.ComposeKey(views);
            var calculated = getSavedCoordinates(generalKey, forceUpdate, parentSize);
            if (calculated == null)
            {
                calculated = calcCoordinates(views, parentSize);
                // Saved under the key, so a later call with the same views and canvas size skips
                // the calculation.
                _repository.SaveViewCoordinates(generalKey, calculated);
            }

            for (var i = 0; i < views.Count; i++)
            {
                // The i-th saved rectangle belongs to the i-th view in the sorted order.
                var sizeLocation = calculated.SizeLocations[i];
                yield return new ViewCoordinate
                {
                    View = views[i],
                    Location = sizeLocation.Location,
                    Size = sizeLocation.Size
                };
            }
        }

        private ChildViewSizeLocationsDbm calcCoordinates(IList<IChildView> views, Size parentSize)
        {
            var sizeLocations = _calculator
                .Calc(views, parentSize)
                .OrderBy(x => (int)x.View.Proportion)
                .ThenBy(x => x.View.SortIndex)
                .Select(x => x.ToSizeLocation())
                .ToList();

            return new ChildViewSizeLocationsDbm
            {
                ParentSize = parentSize,
                SizeLocations = sizeLocations
            };
        }

        private ChildViewSizeLocationsDbm getSavedCoordinates(string generalKey, bool forceUpdate, Size parentSize)
        {
            // forceUpdate ignores any saved layout, so a new one is calculated and saved.
            if (forceUpdate)
            {
                return null;
            }

            var savedCoordinates = _repository.GetViewCoordinates(generalKey);
            if (savedCoordinates == null)
            {
                return null;
            }
            // A layout saved for another canvas size is not reused; after a resize the layout is
            // recalculated and saved again.
            if (savedCoordinates.ParentSize != parentSize)
            {
                return null;
            }
            return savedCoordinates;
        }

        private bool isVisible(object obj)
        {
            // Anything that is not an IChildView counts as hidden.
            var view = obj as IChildView;
            return view != null && view.IsVisible;
        }
    }
}
