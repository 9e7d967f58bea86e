/*
 * Stores a parent size together with a list of the child views' sizes and locations.
 */
using System.Collections.Generic;
using System.Drawing;
using BrisaVo.Model;

namespace Golf.Tools.ViewArrange
{
    public class ChildViewSizeLocationsDbm
    {
        public Size ParentSize { get; set; }
        public List<SizeLocation> SizeLocations { get; set; }
    }
}
