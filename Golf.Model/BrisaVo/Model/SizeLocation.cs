/*
 * Pairs a size with a location point, both freely settable.
 */
using System.Drawing;

namespace BrisaVo.Model
{
    public class SizeLocation
    {
        public Size Size { get; set; }
        public Point Location { get; set; }
    }
}
