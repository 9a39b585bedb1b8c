using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// A type of observable class containing IItemViewModels.
    /// The collection will check for Key duplication when adding items.
    /// </summary>
    public partial class ItemCollection<T> : ObservableCollection<T>, IEquatable<ItemCollection<T>>
    {
        /// <summary>
        /// This uses the == operator, which compares references. It returns false for null.
        /// </summary>
        public bool Equals(ItemCollection<T> itemCollection)
        {
            return this == itemCollection;
        }

        public override bool Equals(object other)
        {
            return Equals(other as ItemCollection<T>);
        }

        /// <summary>
        /// The hash XORs the item hashes, so it does not depend on item order. An empty list hashes
        /// to 0, and two equal items cancel each other out. The hash changes as the collection
        /// changes.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            
            foreach (T item in this)
            {
                hash ^= EqualityComparer<T>.Default.GetHashCode(item);
            }

            return hash;
        }

        /// <summary>
        /// Reference equality.
        /// </summary>
        public static bool operator ==(ItemCollection<T> itemCollection1, ItemCollection<T> itemCollection2)
        {
            return ReferenceEquals(itemCollection1, itemCollection2);
        }

        /// <summary>
        /// This is the negation of reference equality.
        /// </summary>
        public static bool operator !=(ItemCollection<T> itemCollection1, ItemCollection<T> itemCollection2)
        {
            return !(itemCollection1 == itemCollection2);
        }

        /// <summary>
        /// Returns true if key already present in keyValuePairCollection.
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <param name="keyValuePairCollection"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool ContainsKey<TKey>(Dictionary<TKey, int> keyValuePairCollection, TKey key)
        {
            // This is a linear scan that calls Equals on each key, not a dictionary lookup. A null
            // key in the dictionary would throw here.
            foreach (var entry in keyValuePairCollection)
            {
                if (entry.Key.Equals(key))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
