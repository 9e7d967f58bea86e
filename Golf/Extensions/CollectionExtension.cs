/*
 * Collection helpers of the program: add a sequence to a collection (an ObservableCollection
 * raises one notice per item), and run an action on each item of a list.
 */
using System;
using System.Collections.Generic;

namespace Golf.Extensions
{
    public static class CollectionExtension
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }

        public static void For<T>(this List<T> list, Action<T> action)
        {
            list.ForEach(action);
        }
    }
}
