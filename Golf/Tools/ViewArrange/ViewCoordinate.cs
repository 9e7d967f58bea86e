/*
 * Pairs a child view with its computed size and top-left location. ToSizeLocation copies only the
 * geometry and leaves out the view.
 */
using System.Drawing;
using Golf.ChildViews;
using BrisaVo.Model;

namespace Golf.Tools.ViewArrange
{
    public class ViewCoordinate
    {
        public IChildView View { get; set; }

        public Size Size { get; set; }

        public Point Location { get; set; }

        public SizeLocation ToSizeLocation()
        {
            return new SizeLocation
            {
                Size = Size,
                Location = Location
            };
        }
    }
}
