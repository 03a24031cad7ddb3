using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Thorlabs.Device.Shared.Helper
{
    public static class CollectionExtension
    {
        /// <summary>
        /// Appends the items in order, raising one change notification per item.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
