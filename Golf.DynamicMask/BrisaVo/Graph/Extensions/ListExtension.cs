/*
 * Adds PopAt, which removes and returns a list item by index. A bad index throws before anything
 * is removed.
 */
using System.Collections.Generic;

namespace BrisaVo.Graph.Extensions
{
    static class ListExtension
    {
        public static T PopAt<T>(this List<T> list, int index)
        {
            var r = list[index];
            list.RemoveAt(index);
            return r;
        }
    }
}
