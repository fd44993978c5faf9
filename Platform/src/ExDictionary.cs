using System;
using System.Collections.Generic;

namespace Platform
{
    /// <summary>
    /// Represents a thread safe dictionary.</summary>
    /// <typeparam name="TKey">The type of objects to be used as key.</typeparam><typeparam name="TValue">The type of objects to be used as value.</typeparam>
    public class ExDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        /// <summary>
        /// Gets or sets the synch root.
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// Instantiates an instance of the <see cref="T:Platform.ExDictionary`2"/> class.
        /// </summary>
        public ExDictionary()
        {
        }

        /// <summary>
        /// Gets the or add.
        /// </summary>
        /// <param name="key">The key.</param><param name="valueFactory">The value factory.</param>
        /// <returns>
        /// </returns>
        /// <exception cref="T:System.ArgumentNullException">
        ///   <para>key is null</para>
        ///   <para>-or-</para>
        ///   <para>valueFactory is null</para>
        /// </exception>
        public TValue GetOrAdd(TKey key, Func<TKey, TValue> valueFactory)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            if (valueFactory == null)
            {
                throw new ArgumentNullException("valueFactory");
            }
            TValue value;
            // Lookup and insert share one lock so two callers cannot both add the same key; the
            // factory runs inside the lock, so a slow factory blocks other GetOrAdd callers.
            lock (this.syncRoot)
            {
                // An existing key wins and the factory is not called, so the factory runs at most
                // once per key through this method.
                if (this.TryGetValue(key, out value))
                {
                    return value;
                }
                value = valueFactory(key);
                base.Add(key, value);
            }
            return value;
        }

        /// <summary>
        /// Gets the or add.
        /// </summary>
        /// <param name="key">The key.</param><param name="value">The value.</param>
        /// <returns>
        /// </returns>
        /// <exception cref="T:System.ArgumentNullException">
        ///   <para>key is null</para>
        ///   <para>-or-</para>
        ///   <para>value is null</para>
        /// </exception>
        public TValue GetOrAdd(TKey key, TValue value)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            // Null values are rejected, so for reference types this overload can never store null.
            if (value == null)
            {
                throw new ArgumentNullException("valueFactory");
            }
            TValue valueFromCache;
            // Returns the stored value when the key exists, discarding the passed value; the
            // caller must use the result, not its own argument.
            lock (this.syncRoot)
            {
                if (this.TryGetValue(key, out valueFromCache))
                {
                    return valueFromCache;
                }
                valueFromCache = value;
                base.Add(key, valueFromCache);
            }
            return valueFromCache;
        }

        /// <summary>
        /// Tries the remove.
        /// </summary>
        /// <param name="key">The key.</param><param name="value">The value.</param>
        /// <returns>
        /// </returns>
        /// <exception cref="T:System.ArgumentNullException">
        /// The <paramref name="key"/> is null.</exception>
        public bool TryRemove(TKey key, out TValue value)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            bool removed = false;
            // Lookup and removal happen under one lock so another TryRemove cannot remove the same
            // key in between; on a missing key value is left at its default and false is returned.
            lock (this.syncRoot)
            {
                if (this.TryGetValue(key, out value))
                {
                    base.Remove(key);
                    removed = true;
                }
            }
            return removed;
        }
    }

    /// <summary>
    /// Represents a Blocking Collection. 
    /// <para>Takes take values from the top.</para>
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ExBlockingCollection<T> : List<T>
    {
        /// <summary>
        /// The cache lock
        /// </summary>
        private readonly object cacheLock = new object();

        /// <summary>
        /// Instantiates an instance of the <see cref="T:Platform.ExBlockingCollection`1"/> class.
        /// </summary>
        public ExBlockingCollection()
        {
        }

        /// <summary>
        /// Instantiates an instance of the <see cref="T:Platform.ExBlockingCollection`1"/> class.
        /// </summary>
        /// <param name="count">The count.</param>
        public ExBlockingCollection(int count)
            : base(count)
        {
        }

        /// <summary>
        /// Removes the last item from the list.
        /// </summary>
        public void Take()
        {
            // Takes from the end of the list; on an empty list RemoveAt(-1) throws
            // ArgumentOutOfRangeException.
            lock (this.cacheLock)
            {
                base.RemoveAt(base.Count - 1);
            }
        }

        /// <summary>
        /// Adds the thread safe.
        /// </summary>
        /// <param name="value">The item to add.</param>
        public void AddThreadSafe(T value)
        {
            // Only Take and this method use the lock; members inherited from List run without it.
            lock (this.cacheLock)
            {
                base.Add(value);
            }
        }
    }
}
