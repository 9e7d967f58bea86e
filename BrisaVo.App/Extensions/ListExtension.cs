/*
 * Small helpers over IList and arrays: bulk adding, iteration, null-tolerant emptiness tests,
 * materialization and first-match index lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrisaVo.App.Extensions
{
    public static class ListExtension
    {
        /// <summary>
        /// Appends to the same list and returns it, which allows chained calls. It throws on a
        /// fixed-size or read-only list such as an array.
        /// </summary>
        public static IList<T> AddRange<T>(this IList<T> list, IList<T> newElements)
        {
            foreach (var element in newElements)
            {
                list.Add(element);
            }
            return list;
        }

        /// <summary>
        /// For a variable typed as List&lt;T&gt;, C# picks List&lt;T&gt;.ForEach over this
        /// extension; this one serves other IList implementations.
        /// </summary>
        public static void ForEach<T>(this IList<T> list, Action <T> action)
        {
            foreach (var element in list)
            {
                action.Invoke(element);
            }
        }

        /// <summary>
        /// A null list counts as empty, so IsEmpty and IsNotEmpty never throw on null.
        /// </summary>
        public static bool IsEmpty<T>(this IList<T> list)
        {
            return list == null || !list.Any();
        }

        public static bool IsNotEmpty<T>(this IList<T> list)
        {
            return list != null && list.Any();
        }

        /// <summary>
        /// Always materializes a new List, even when the source already is one.
        /// </summary>
        public static IList<T> ToIList<T>(this IEnumerable<T> list)
        {
            return list.ToList();
        }

        /// <summary>
        /// The index follows enumeration order, and -1 means nothing matched. Finding 7 in [3, 7,
        /// 7] returns 1.
        /// </summary>
        public static int FindIndex<T>(this T[] list, Predicate<T> match)
        {
            var index = 0;
            foreach (var element in list)
            {
                if (match.Invoke(element))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        public static int FindIndex<T>(this IList<T> list, Predicate<T> match)
        {
            var index = 0;
            foreach (var element in list)
            {
                if (match.Invoke(element))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
    }
}
