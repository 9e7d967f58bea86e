/*
 * A mutable pair of X and Y values, limited to value types.
 */
namespace BrisaVo.Graph
{
    public class Point<T> where T : struct
    {
        public T X { get; set; }
        public T Y { get; set; }

        public Point(T x, T y)
        {
            X = x;
            Y = y;
        }
    }
}
