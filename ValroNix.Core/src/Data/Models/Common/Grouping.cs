using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ValroNix.Core.Data.Models.Common
{
    /// <summary>
    /// One group of a grouped ListView: its items and the Key shown as the group header.
    /// </summary>
    public class Grouping<K, T> : ObservableCollection<T>
    {
        public K Key { get; private set; }

        public Grouping(K key, IEnumerable<T> items) : base(items)
        {
            Key = key;
        }
    }
}
