using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using ZENMETRA.Common.Utils.Extensions;
namespace ZENMETRA.Common.Types.Collections
{
    /// <summary>
    /// List wrapper that raises CollectionModified after Add, Insert, Remove, RemoveAt and Clear.
    /// Handlers run after the inner list has changed, so they see the new contents.
    /// </summary>
    [Obsolete("Use 'System.Collections.ObjectModel.ObservableCollection<>' instead.")]
    internal class NList<T> : IList<T>, IList where T : new()
    {
        protected List<T> fList = new List<T>();

        public delegate void CollectionModifiedHandler(T item, ModificationType mType);
        private CollectionModifiedHandler fCollectionModified = null;
        public event CollectionModifiedHandler CollectionModified
        {
            // Lock-free subscribe. If another thread replaced fCollectionModified between the read
            // and the exchange, CompareExchange returns that newer value and the loop retries
            // against it.
            add
            {
                CollectionModifiedHandler oldHandler, reg;
                oldHandler = fCollectionModified;
                do
                {
                    reg = oldHandler;
                    // Combine builds a new delegate rather than changing reg, so a retry starts
                    // from an unchanged value.
                    CollectionModifiedHandler newHandler = (CollectionModifiedHandler)System.Delegate.Combine(reg, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange<CollectionModifiedHandler>(ref fCollectionModified, newHandler, reg);
                } while (oldHandler != reg);
            }
            remove
            {
                CollectionModifiedHandler oldHandler, reg;
                oldHandler = fCollectionModified;
                do
                {
                    reg = oldHandler;
                    // Same retry loop as add. Removing a handler that was never added leaves the
                    // list as it was.
                    CollectionModifiedHandler newHandler = (CollectionModifiedHandler)System.Delegate.Remove(reg, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange<CollectionModifiedHandler>(ref fCollectionModified, newHandler, reg);
                } while (oldHandler != reg);
            }
        }

        public enum ModificationType
        {
            Added, Inserted, Removed, Cleared
        }

        #region IList<T> Members

        public virtual int IndexOf(T item)
        {
            return fList.IndexOf(item);
        }

        public virtual void Insert(int index, T item)
        {
            fList.Insert(index, item);
            if (fCollectionModified.Assigned())
                fCollectionModified(item, ModificationType.Inserted);
        }

        public virtual void RemoveAt(int index)
        {
            // Read the item before removing it so the handler receives the removed value.
            T item = fList[index];
            fList.RemoveAt(index);
            if (fCollectionModified.Assigned())
                fCollectionModified(item, ModificationType.Removed);
        }

        public virtual T this[int index]
        {
            get
            {
                return fList[index];
            }
            set
            {
                fList[index] = value;
            }
        }

        #endregion

        #region ICollection<T> Members

        public virtual void Add(T item)
        {
            fList.Add(item);
            if (fCollectionModified.Assigned())
                fCollectionModified(item, ModificationType.Added);
        }

        public virtual void Clear()
        {
            fList.Clear();

            // Clear has no single item, so handlers get default(T) together with the Cleared type.
            if (fCollectionModified.Assigned())
                fCollectionModified(default(T), ModificationType.Cleared);
        }

        public virtual bool Contains(T item)
        {
            return fList.Contains(item);
        }

        public virtual void CopyTo(T[] array, int arrayIndex)
        {
            fList.CopyTo(array, arrayIndex);
        }

        [Browsable(false)]
        public virtual int Count
        {
            get { return fList.Count; }
        }

        [Browsable(false)]
        public virtual bool IsReadOnly
        {
            get { return false; }
        }

        public virtual bool Remove(T item)
        {
            if (!fList.Remove(item))
                return false;
            if (fCollectionModified.Assigned())
                fCollectionModified(item, ModificationType.Removed);
            return true;
        }

        #endregion

        #region IEnumerable<T> Members

        public virtual IEnumerator<T> GetEnumerator()
        {
            return fList.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return fList.GetEnumerator();
        }

        #endregion

        #region IList Members

        public virtual int Add(object value)
        {
            // The cast throws InvalidCastException when value is not a T, before the list or the
            // handlers are touched.
            fList.Add((T)value);
            if (fCollectionModified.Assigned())
                fCollectionModified((T)value, ModificationType.Added);

            // Add appends, so the new index is Count - 1. Adding to a list of 3 items returns 3.
            return (fList.Count - 1);
        }

        public virtual bool Contains(object value)
        {
            return fList.Contains((T)value);
        }

        public virtual int IndexOf(object value)
        {
            return fList.IndexOf((T)value);
        }

        public virtual void Insert(int index, object value)
        {
            fList.Insert(index, (T)value);
            if (fCollectionModified.Assigned())
                fCollectionModified((T)value, ModificationType.Inserted);
        }

        [Browsable(false)]
        public virtual bool IsFixedSize
        {
            get { return false; }
        }

        public virtual void Remove(object value)
        {
            // Routes to the generic Remove so the event is raised in one place.
            Remove((T)value);
        }

        object IList.this[int index]
        {
            get
            {
                return ((IList)fList)[index];
            }
            set
            {
                ((IList)fList)[index] = value;
            }
        }

        #endregion

        #region ICollection Members

        public virtual void CopyTo(Array array, int index)
        {
            ((IList)fList).CopyTo(array, index);
        }

        [Browsable(false)]
        public virtual bool IsSynchronized
        {
            get { return ((IList)fList).IsSynchronized; }
        }

        [Browsable(false)]
        public virtual object SyncRoot
        {
            get { return ((IList)fList).SyncRoot; }
        }
        #endregion
    }
}
