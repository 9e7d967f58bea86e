using System.Collections.Generic;
using System.Drawing;
using Golf.ChildViews;
using BrisaVo.Model;

namespace Golf.Tools.ViewArrange;

public partial class BigTwoViewsCoordinateCalculator : IViewCoordinateCalculator
{
	/// <summary>
	/// Each big view takes half the width, placed left to right; a third would start past the right
	/// edge.
	/// </summary>
	public IEnumerable<ViewCoordinate> PlaceViews(BigTwoChildViews views, Size size)
	{
		var width = size.Width / 2;
		var height = CalcChildViewsHeight(views, size);
		var viewSize = new Size(width, height);

		int i = 0;
		foreach (var view in views.Big)
		{
			yield return new ViewCoordinate { Size = viewSize, Location = new Point(i, 0), View = view };
			i += viewSize.Width;
		}
	}

	public IEnumerable<ViewCoordinate> PlaceViews(ThreeChildViews views, Size size)
	{
		var heightSmall = CalcChildViewsHeight(views, size);

		var heightNormal = size.Height - heightSmall;
		
		// Small views are 200 wide, followed by normal views sharing the remaining width; throws
		// DivideByZeroException when Normal is empty.
		var sizeSmall = new Size(200, heightNormal);
		var widthSmall = 200 * views.Small.Count;
		var widthNormal = (size.Width - widthSmall) / views.Normal.Count;
		
		var sizeNormal = new Size(widthNormal, heightNormal);

		// x holds the vertical offset and y the horizontal one, as passed to Point(y, x).
		var x = heightSmall;
		var y = 0;

		foreach (var view in views.Small)
		{
			yield return new ViewCoordinate { Size = sizeSmall, Location = new Point(y, x), View = view };
			y += sizeSmall.Width;
		}
		
		foreach (var view in views.Normal)
		{
			yield return new ViewCoordinate { Size = sizeNormal, Location = new Point(y, x), View = view };
			y += sizeNormal.Width;
		}
	}

	public IEnumerable<ViewCoordinate> PlaceViews(AllBigVerticallyChildViews views, Size size)
	{
		var heightSmall = CalcChildViewsHeight(views, size);
		var heightNormal = size.Height - heightSmall;
		// Small views split the full width evenly; an empty Small list divides by zero.
		var widthSmall = size.Width / views.Small.Count;

		var y = heightSmall;
		var x = 0;
		var sizeSmall = new Size(widthSmall, heightNormal);

		foreach (var view in views.Small)
		{
			yield return new ViewCoordinate { Size = sizeSmall, Location = new Point(x, y), View = view };
			x += sizeSmall.Width;
		}
	}
}
