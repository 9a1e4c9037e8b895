using System;
using System.Collections.Generic;

namespace Agilent.CyvaVik.Caching
{
    /// <summary>
    /// A cache of values by key whose entries expire after a while.
    /// </summary>
    public interface ICache<TKey, TValue>
    {
        /// <summary>The cached value, or the default of <typeparamref name="TValue"/> when there is none.</summary>
        TValue Get(TKey key);

        /// <summary>The cached value; when there is none, <paramref name="load"/> gives it and it is cached.</summary>
        TValue TryGet(TKey key, Func<TKey, TValue> load);

        void Insert(TKey key, TValue value);

        void Invalidate(TKey key);
    }

    /// <summary>
    /// An in-process cache. Caches created with the same name share their entries, so that short-lived
    /// owners (one per service call) see what the others cached.
    /// </summary>
    public class MemoryCache<TKey, TValue> : ICache<TKey, TValue>
    {
        private static readonly Dictionary<string, Dictionary<TKey, KeyValuePair<DateTime, TValue>>> Named =
            new Dictionary<string, Dictionary<TKey, KeyValuePair<DateTime, TValue>>>();

        private readonly Dictionary<TKey, KeyValuePair<DateTime, TValue>> _entries;
        private readonly TimeSpan _timeout;

        public MemoryCache(TimeSpan timeout, string cacheName = null)
        {
            _timeout = timeout;
            lock (Named)
            {
                if (cacheName == null)
                    _entries = new Dictionary<TKey, KeyValuePair<DateTime, TValue>>();
                else if (!Named.TryGetValue(cacheName, out _entries))
                    Named.Add(cacheName, _entries = new Dictionary<TKey, KeyValuePair<DateTime, TValue>>());
            }
        }

        public TValue Get(TKey key)
        {
            lock (_entries)
            {
                KeyValuePair<DateTime, TValue> entry;
                if (_entries.TryGetValue(key, out entry))
                {
                    if (entry.Key > DateTime.UtcNow)
                        return entry.Value;
                    _entries.Remove(key);
                }
                return default(TValue);
            }
        }

        public TValue TryGet(TKey key, Func<TKey, TValue> load)
        {
            lock (_entries)
            {
                KeyValuePair<DateTime, TValue> entry;
                if (_entries.TryGetValue(key, out entry) && entry.Key > DateTime.UtcNow)
                    return entry.Value;
            }
            var value = load(key);
            Insert(key, value);
            return value;
        }

        public void Insert(TKey key, TValue value)
        {
            var expiry = DateTime.MaxValue - DateTime.UtcNow > _timeout ? DateTime.UtcNow + _timeout : DateTime.MaxValue;
            lock (_entries)
                _entries[key] = new KeyValuePair<DateTime, TValue>(expiry, value);
        }

        public void Invalidate(TKey key)
        {
            lock (_entries)
                _entries.Remove(key);
        }
    }
}
