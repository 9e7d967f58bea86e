using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.Model;
using Golf.ChildViews;

namespace Golf.Tools.ViewArrange;

	public partial class ViewArranger
	{
		public IEnumerable<ViewCoordinate> PlaceViews(IList<IChildView> views, IChildView currentView, Size size)
		{
			// Sorting makes the cache key and the cached list order independent of input order.
			var childViews = views
				.OrderBy(child => child.Proportion)
				.ThenBy(child => child.Position)
				.ToList();

			var key = coordinateSizeLocationCache.ComposeKey(childViews);
			var newCoords = PlaceViews(key, currentView, size);
			if (newCoords == null)
			{
				newCoords = PlaceViews(childViews, size);
				coordinateSizeLocationCache.SaveViewCoordinates(key, newCoords);
			}

			// Cached size/locations are matched to views by index, so they rely on the same sorted
			// order.
			for (var i = 0; i < childViews.Count; i++)
			{
				var sizeLocation = newCoords.SizeLocations[i];
				yield return new ViewCoordinate
				{
					View = childViews[i],
					Location = sizeLocation.Location,
					Size = sizeLocation.Size,
				};
			}
		}
	}
