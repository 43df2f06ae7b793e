using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZENMETRA.Common.Types.Collections
{
    /// <summary>
    /// Wraps the source dictionary without copying it, so later changes to the source show through.
    /// Callers cannot add, remove or clear through the interface, but the indexer can still replace
    /// values.
    /// </summary>
    [Obsolete("Use 'System.Collections.ObjectModel.ReadOnlyDictionary<>' instead.", false)]
    internal class NReadOnlyKeyDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private IDictionary<TKey, TValue> _dictionary;

        public NReadOnlyKeyDictionary(IDictionary<TKey, TValue> source)
        {
            _dictionary = source;
        }

        /// <summary>
        /// Enumerates the source live. Changing the source during the loop throws if the source's
        /// own enumerator throws on change, as Dictionary does.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            foreach (var kv in _dictionary)
            {
                yield return kv;
            }
        }

        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return _dictionary.Contains(item);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            _dictionary.CopyTo(array, arrayIndex);
        }

        public virtual TValue this[TKey key] {
            get { return _dictionary[key]; }
            set { _dictionary[key] = value; }
        }

        public ICollection<TKey> Keys {
            get
            {
                // Keys and Values are snapshots copied into read-only wrappers. They do not follow
                // later changes to the source.
                return new ReadOnlyCollection<TKey>(new List<TKey>(_dictionary.Keys));
            }
        }

        public ICollection<TValue> Values {
            get
            {
                return new ReadOnlyCollection<TValue>(new List<TValue>(_dictionary.Values));
            }
        }

        public int Count {
            get { return _dictionary.Count; }
        }

        public bool IsReadOnly {
            get { return true; }
        }

        /// <summary>
        /// The explicit interface indexer goes through the virtual indexer, so an override such as
        /// the one in NReadOnlyDictionary also applies to interface callers.
        /// </summary>
        TValue IDictionary<TKey, TValue>.this[TKey key]
        {
            get
            {
                return this[key];
            }
            set
            {
                this[key] = value;
            }
        }

        /// <summary>
        /// Explicit implementations hide these members from the class surface. Interface callers
        /// get NotSupportedException.
        /// </summary>
        void IDictionary<TKey, TValue>.Add(TKey key, TValue value)
        {
            throw new NotSupportedException();
        }

        bool IDictionary<TKey, TValue>.Remove(TKey key)
        {
            throw new NotSupportedException();
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            throw new NotSupportedException();
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            throw new NotSupportedException();
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Clear()
        {
            throw new NotSupportedException();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Fully read-only variant: the value setter also throws, so nothing can be changed through
    /// this wrapper.
    /// </summary>
    [Obsolete("Use 'System.Collections.ObjectModel.ReadOnlyDictionary<>' instead.", false)]
    internal class NReadOnlyDictionary<TKey, TValue> : NReadOnlyKeyDictionary<TKey, TValue>
    {
        public NReadOnlyDictionary(IDictionary<TKey, TValue> source)
            : base(source)
        { }

        public override TValue this[TKey key] {
            get
            {
                return base[key];
            }
            set
            {
                throw new NotSupportedException();
            }
        }
    }
}
