/*
 * Keeps its entries in a private Dictionary copied from the one given at construction, so later
 * changes to that source are not seen and the initial entries raise no events. Adding, setting,
 * removing and clearing change the inner dictionary first and then call OnChanged, which raises
 * the events. Reads, lookups and enumeration go straight to the inner dictionary.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace System.Collections.ObjectModel
{
    /// <summary>
    /// Dictionary that tells its listeners about every added, replaced or removed entry.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly Dictionary<TKey, TValue> items;

        public ObservableDictionary(IDictionary<TKey, TValue> dictionary)
        {
            items = new Dictionary<TKey, TValue>(dictionary);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public TValue this[TKey key]
        {
            get => items[key];
            set
            {
                // A missing key is added, so listeners see an Add and a Count change. An existing
                // key raises one Replace carrying the new and old pairs, even when the value is
                // the same, and Count is not announced because it has not changed.
                if (!items.TryGetValue(key, out var old))
                {
                    Add(key, value);
                    return;
                }
                items[key] = value;
                OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, new KeyValuePair<TKey, TValue>(key, value), new KeyValuePair<TKey, TValue>(key, old)), false);
            }
        }

        public ICollection<TKey> Keys => items.Keys;
        public ICollection<TValue> Values => items.Values;
        public int Count => items.Count;
        public bool IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            // A duplicate key makes Dictionary.Add throw before any event is raised.
            items.Add(key, value);
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value)), true);
        }

        public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        public bool Remove(TKey key)
        {
            if (!items.Remove(key, out var value))
                return false;
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new KeyValuePair<TKey, TValue>(key, value)), true);
            return true;
        }

        /// <summary>
        /// Removes only when both the key and the value match under the default equality comparers;
        /// a pair whose value differs leaves the entry in place and returns false.
        /// </summary>
        public bool Remove(KeyValuePair<TKey, TValue> item) => Contains(item) && Remove(item.Key);

        public void Clear()
        {
            items.Clear();
            // Reset is raised even when the dictionary was already empty.
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset), true);
        }

        public bool Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)items).Contains(item);
        public bool ContainsKey(TKey key) => items.ContainsKey(key);
        public bool TryGetValue(TKey key, out TValue value) => items.TryGetValue(key, out value);
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => ((ICollection<KeyValuePair<TKey, TValue>>)items).CopyTo(array, arrayIndex);
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

        private void OnChanged(NotifyCollectionChangedEventArgs args, bool countChanged)
        {
            // Listeners get the collection event first, then Count when it changed, then "Item[]",
            // the property name that bindings to the indexer watch.
            CollectionChanged?.Invoke(this, args);
            if (countChanged)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
        }
    }
}
