// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
using System.Collections.Generic;

namespace System.Collections.ObjectModel
{
    /// <summary>
    /// The AddRange that Prism.Wpf puts in System.Collections.ObjectModel. Its callers (for example
    /// ObservableCollection properties in the compare and parameter view models) import only
    /// System.Collections.ObjectModel, not Prism, so the extension lives in that namespace.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the items one by one, in order (an ObservableCollection raises one Add per item).
        /// </summary>
        public static Collection<T> AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            foreach (T item in items)
            {
                collection.Add(item);
            }
            return collection;
        }
    }
}
