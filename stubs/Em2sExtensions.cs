// Stand-in for the Em2s platform's collection extensions (FendaVia.Em2s), which can't be had.
using System;
using System.Collections.Generic;

namespace FendaVia.Em2s
{
    public static class Em2sExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            items.ForEach(collection.Add);
        }
    }
}
