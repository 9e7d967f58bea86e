using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Golf.ChildViews;
using BrisaVo.Model;

namespace Golf.Tools.ViewArrange;

public partial class OneBigViewCoordinateCalculator : IViewCoordinateCalculator
{
	public IEnumerable<ViewCoordinate> PlaceViews(BigTwoChildViews views, Size size)
	{
		var width = CalcWidth(views, size);
		var height = CalcHeigth(views, size);
		var viewSize = new Size(width, height);
		// All big views sit at the same right-aligned position and overlap.
		var x = size.Width - width;
		foreach (var view in views.Big)
		{
			yield return new ViewCoordinate { Size = viewSize, Location = new Point(x, 0), View = view };
		}
	}

	public IEnumerable<ViewCoordinate> PlaceViews(BottomChildViews views, Size size)
	{
		// Bottom bar is 50 high at the window's lower edge; extra bottom views are stacked below
		// it, off-screen.
		var sizeBottom = new Size(size.Width, 50);
		var y = size.Height - 50;
		var x = 0;

		foreach (var view in views.Bottom)
		{
			yield return new ViewCoordinate { Size = sizeBottom, Location = new Point(x, y), View = view };
			y += sizeBottom.Height;
		}
	}

	public IEnumerable<ViewCoordinate> PlaceViews(ThreeChildViews views, Size size)
	{
		var widthSmall = 200 * views.Small.Count;
		// Normal views share the height left after 200 per small view; Normal must not be empty.
		var heightNormal = (CalcHeigth(views, size) - widthSmall) / views.Normal.Count;
		var widthMedium = CalcWidth(views, size);
		// A side column, when present, takes 250 on the left.
		var widthNormal = views.Side.Any() ? size.Width - widthMedium - 250 : size.Width - widthMedium;
		var sizeNormal = new Size(widthNormal, heightNormal);

		var y = 0;
		var x = views.Side.Any() ? 250 : 0;

		foreach (var view in views.Normal)
		{
			yield return new ViewCoordinate { Size = sizeNormal, Location = new Point(x, y), View = view };
			y += sizeNormal.Height;
		}
		var sizeSmall = new Size(widthNormal, 200);

		foreach (var view in views.Small)
		{
			yield return new ViewCoordinate { Size = sizeSmall, Location = new Point(x, y), View = view };
			y += sizeSmall.Height;
		}
	}

	public IEnumerable<ViewCoordinate> PlaceViews(ThreeInColumnsChildViews views, Size size)
	{
		// Side column stops 50 short of the bottom when a bottom bar is present.
		var heightSide = views.Bottom.Any() ? size.Height - 50 : size.Height;
		var sizeSide = new Size(250, heightSide);

		var y = 0;
		var x = 0;

		foreach (var view in views.Side)
		{
			yield return new ViewCoordinate { Size = sizeSide, Location = new Point(x, y), View = view };
			y += sizeSide.Height;
		}
	}

	public IEnumerable<ViewCoordinate> PlaceViews(AllBigVerticallyChildViews views, Size size)
	{
		var small = 200;
		var width = CalcWidth(views, size);
		var ht = CalcHeigth(views, size);
		// Small views share the computed width, starting after the side column; Small must not be
		// empty.
		var widthSmall = width / views.Small.Count;

		var y = ht;
		var x = views.Side.Any() ? 250 : 0;
		var sizeSmall = new Size(widthSmall, small);

		foreach (var view in views.Small)
		{
			yield return new ViewCoordinate { Size = sizeSmall, Location = new Point(x, y), View = view };
			x += sizeSmall.Width;
		}
	}
}
