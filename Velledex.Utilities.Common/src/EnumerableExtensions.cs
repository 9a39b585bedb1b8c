using System;
using System.Collections.Generic;

namespace Velledex.Utilities.Common
{
    /// <summary>
    /// Extension methods on sequences.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action on each element, in order. The sequence is copied first, so the action
        /// may change the collection it walks.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in new List<T>(source))
            {
                action(item);
            }
        }
    }
}
