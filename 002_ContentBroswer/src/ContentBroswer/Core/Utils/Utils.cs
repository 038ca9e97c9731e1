using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

// The browser's utility namespace, which the quote items import; they use no member of it.
namespace ContentBroswer.Core.Utils
{
}

namespace ContentBroswer.Core
{
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Orders the collection in place, moving each item so bound views follow.
        /// </summary>
        public static void Sort<T>(this ObservableCollection<T> collection, Comparison<T> comparison)
        {
            List<T> sorted = new List<T>(collection);
            sorted.Sort(comparison);
            for (int i = 0; i < sorted.Count; i++)
                collection.Move(collection.IndexOf(sorted[i]), i);
        }
    }
}
