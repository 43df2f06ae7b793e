using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace ZENMETRA.Common.Types.Collections
{
    /// <summary>
    /// Marked Obsolete with error set to true, so any new use fails to compile. Writes take
    /// SyncRoot; ContainsKey, TryGetValue, the getter, Contains and Count read without locking.
    /// </summary>
    [Serializable]
    [Obsolete("Use 'System.Collections.Concurrent.ConcurrentDictionary<>' instead...", true)]
    internal class ThreadSafeDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private object _syncRoot;
        private readonly IDictionary<TKey, TValue> _dictionary;

        public ThreadSafeDictionary(IDictionary<TKey, TValue> dictionary)
        {
            this._dictionary = dictionary;
        }

        public object SyncRoot {
            get
            {
                // Lazily creates the lock object. CompareExchange keeps only the first object
                // stored, so every thread locks the same instance.
                if (this._syncRoot == null)
                {
                    Interlocked.CompareExchange(ref this._syncRoot,new object(), null);
                }
                return this._syncRoot;
            }
        }

        #region IDictionary Members

        public bool ContainsKey(TKey key)
        {
            return this._dictionary.ContainsKey(key);
        }

        public void Add(TKey key, TValue value)
        {
            lock (this.SyncRoot)
            {
                this._dictionary.Add(key, value);
            }
        }

        public bool Remove(TKey key)
        {
            lock (this.SyncRoot)
            {
                return this._dictionary.Remove(key);
            }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return this._dictionary.TryGetValue(key, out value);
        }

        public TValue this[TKey key] {
            get
            {
                return this._dictionary[key];
            }
            set
            {
                lock (this.SyncRoot)
                {
                    this._dictionary[key] = value;
                }
            }
        }

        public ICollection<TKey> Keys {
            get
            {
                // Returns the underlying live collection. The lock covers only fetching it, not
                // later use.
                lock (this.SyncRoot)
                {
                    return this._dictionary.Keys;
                }
            }
        }

        public ICollection<TValue> Values {
            get
            {
                lock (this.SyncRoot)
                {
                    return this._dictionary.Values;
                }
            }
        }

        #endregion

        #region ICollection<KeyValuePair<TKey,TValue>> Members

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            lock (this.SyncRoot)
            {
                this._dictionary.Add(item);
            }
        }

        public void Clear()
        {
            lock (this.SyncRoot)
            {
                this._dictionary.Clear();
            }
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return this._dictionary.Contains(item);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            lock (this.SyncRoot)
            {
                this._dictionary.CopyTo(array, arrayIndex);
            }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            lock (this.SyncRoot)
            {
               return this._dictionary.Remove(item);
            }
        }

        public int Count {
            get { return this._dictionary.Count; }
        }

        public bool IsReadOnly {
            get { return false; }
        }

        #endregion 

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            lock (this.SyncRoot)
            {
                // Enumeration runs over an array copied under the lock, so later writes never
                // affect an enumerator already handed out.
                KeyValuePair<TKey, TValue>[] array = new KeyValuePair<TKey, TValue>[this._dictionary.Count];
                this._dictionary.CopyTo(array, 0);
                return Array.AsReadOnly(array).GetEnumerator();
            }
        }

        #endregion

        /// <summary>
        /// The public non-generic enumerator also goes through the snapshot path.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)this).GetEnumerator();
        }
    }
}
