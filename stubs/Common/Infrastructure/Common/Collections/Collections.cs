// Stand-in for Common.Infrastructure.Common.Collections (outside framework): working replacement, thread-safe collections and caches.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Common.Collections.Interfaces;

namespace Common.Infrastructure.Common.Collections
{
    /// <summary>
    /// A list that can be read while other threads change it.
    /// </summary>
    public interface IConcurrentReadOnlyCollection<T> : IReadOnlyList<T>
    {
        /// <summary>
        /// A snapshot of the items at the time of the call.
        /// </summary>
        List<T> GetSafeCopy();
    }

    /// <summary>
    /// A thread-safe list; enumeration walks a snapshot.
    /// </summary>
    public class ConcurrentList<T> : IList<T>, IConcurrentReadOnlyCollection<T>
    {
        private readonly List<T> _items = new List<T>();

        public int Count
        {
            get
            {
                lock (_items)
                {
                    return _items.Count;
                }
            }
        }

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get
            {
                lock (_items)
                {
                    return _items[index];
                }
            }
            set
            {
                lock (_items)
                {
                    _items[index] = value;
                }
            }
        }

        public void Add(T item)
        {
            lock (_items)
            {
                _items.Add(item);
            }
        }

        public void Insert(int index, T item)
        {
            lock (_items)
            {
                _items.Insert(index, item);
            }
        }

        public bool Remove(T item)
        {
            lock (_items)
            {
                return _items.Remove(item);
            }
        }

        public void RemoveAt(int index)
        {
            lock (_items)
            {
                _items.RemoveAt(index);
            }
        }

        public void Clear()
        {
            lock (_items)
            {
                _items.Clear();
            }
        }

        public bool Contains(T item)
        {
            lock (_items)
            {
                return _items.Contains(item);
            }
        }

        public int IndexOf(T item)
        {
            lock (_items)
            {
                return _items.IndexOf(item);
            }
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (_items)
            {
                _items.CopyTo(array, arrayIndex);
            }
        }

        public List<T> GetSafeCopy()
        {
            lock (_items)
            {
                return new List<T>(_items);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return GetSafeCopy().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A thread-safe set; enumeration walks a snapshot.
    /// </summary>
    public class ConcurrentHashSet<T> : IEnumerable<T>
    {
        private readonly ConcurrentDictionary<T, byte> _items = new ConcurrentDictionary<T, byte>();

        public int Count => _items.Count;

        public bool IsEmpty => _items.IsEmpty;

        public bool Add(T item)
        {
            return _items.TryAdd(item, 0);
        }

        public bool TryRemove(T item)
        {
            return _items.TryRemove(item, out _);
        }

        public void Clear()
        {
            _items.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A thread-safe dictionary whose value factories run at most once per key.
    /// </summary>
    public class LazyConcurrentDictionary<TKey, TValue>
    {
        private readonly ConcurrentDictionary<TKey, Lazy<TValue>> _items = new ConcurrentDictionary<TKey, Lazy<TValue>>();

        /// <summary>
        /// Adds the value, or replaces the one stored under the key.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            _items[key] = new Lazy<TValue>(() => value);
        }

        public bool TryAdd(TKey key, TValue value)
        {
            return _items.TryAdd(key, new Lazy<TValue>(() => value));
        }

        public TValue GetOrAdd(TKey key, Func<TKey, TValue> valueFactory)
        {
            return _items.GetOrAdd(key, k => new Lazy<TValue>(() => valueFactory(k))).Value;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            if (_items.TryGetValue(key, out var lazy))
            {
                value = lazy.Value;
                return true;
            }

            value = default;
            return false;
        }

        public bool TryRemove(TKey key, out TValue value)
        {
            if (_items.TryRemove(key, out var lazy))
            {
                value = lazy.Value;
                return true;
            }

            value = default;
            return false;
        }

        public void Clear()
        {
            _items.Clear();
        }
    }

    /// <summary>
    /// A thread-safe cache whose values are found by either key of their
    /// <see cref="IDoubleKey{TFirstKey,TSecondKey}.Key"/>. String keys can be compared ignoring case.
    /// </summary>
    public class DoubleKeyLazyConcurrentDictionary<TFirstKey, TSecondKey, TValue> : IDoubleKeyLazyConcurrentDictionary<TFirstKey, TSecondKey, TValue>
        where TValue : IDoubleKey<TFirstKey, TSecondKey>
    {
        private readonly object _sync = new object();
        private readonly Dictionary<TFirstKey, TValue> _byFirstKey;
        private readonly Dictionary<TSecondKey, TValue> _bySecondKey;

        public DoubleKeyLazyConcurrentDictionary(bool caseInsensitiveKeys)
        {
            _byFirstKey = new Dictionary<TFirstKey, TValue>(GetComparer<TFirstKey>(caseInsensitiveKeys));
            _bySecondKey = new Dictionary<TSecondKey, TValue>(GetComparer<TSecondKey>(caseInsensitiveKeys));
        }

        /// <summary>
        /// A snapshot of the values stored by first key.
        /// </summary>
        public IEnumerable<TValue> Values
        {
            get
            {
                lock (_sync)
                {
                    return _byFirstKey.Values.ToList();
                }
            }
        }

        /// <summary>
        /// Adds the value under both its keys; false when either key is taken.
        /// </summary>
        public bool TryAdd(TValue value)
        {
            var (firstKey, secondKey) = value.Key;
            lock (_sync)
            {
                if (_byFirstKey.ContainsKey(firstKey) || (secondKey != null && _bySecondKey.ContainsKey(secondKey)))
                {
                    return false;
                }

                _byFirstKey.Add(firstKey, value);
                if (secondKey != null)
                {
                    _bySecondKey.Add(secondKey, value);
                }

                return true;
            }
        }

        /// <summary>
        /// Adds the value under the given first key only.
        /// </summary>
        public bool TryAddByFirstKey(TFirstKey firstKey, TValue value)
        {
            lock (_sync)
            {
                if (_byFirstKey.ContainsKey(firstKey))
                {
                    return false;
                }

                _byFirstKey.Add(firstKey, value);
                return true;
            }
        }

        /// <summary>
        /// The value stored under the first key; else the factory's value, added under both its
        /// keys; else (no factory) the default.
        /// </summary>
        public TValue GetOrAddByFirstKey(TFirstKey firstKey, Func<TFirstKey, TValue> valueFactory = null)
        {
            lock (_sync)
            {
                if (_byFirstKey.TryGetValue(firstKey, out var existing) || valueFactory == null)
                {
                    return existing;
                }
            }

            var created = valueFactory(firstKey);
            if (created != null && !TryAdd(created))
            {
                TryGetValueByFirstKey(firstKey, out var stored);
                return stored != null ? stored : created;
            }

            return created;
        }

        public bool TryGetValueByFirstKey(TFirstKey firstKey, out TValue value)
        {
            lock (_sync)
            {
                return _byFirstKey.TryGetValue(firstKey, out value);
            }
        }

        public bool TryGetValueBySecondKey(TSecondKey secondKey, out TValue value)
        {
            lock (_sync)
            {
                return _bySecondKey.TryGetValue(secondKey, out value);
            }
        }

        /// <summary>
        /// Removes the value stored under the value's first key, from both keys.
        /// </summary>
        public bool TryRemove(TValue value, out TValue removed)
        {
            return TryRemoveByFirstKey(value.Key.Item1, out removed);
        }

        public bool TryRemoveByFirstKey(TFirstKey firstKey, out TValue removed)
        {
            lock (_sync)
            {
                if (!_byFirstKey.TryGetValue(firstKey, out removed))
                {
                    return false;
                }

                _byFirstKey.Remove(firstKey);
                RemoveSecondKeyOf(removed);
                return true;
            }
        }

        public bool TryRemoveBySecondKey(TSecondKey secondKey, out TValue removed)
        {
            lock (_sync)
            {
                if (!_bySecondKey.TryGetValue(secondKey, out removed))
                {
                    return false;
                }

                _bySecondKey.Remove(secondKey);
                var firstKey = removed.Key.Item1;
                if (_byFirstKey.TryGetValue(firstKey, out var stored) && ReferenceEquals(stored, removed))
                {
                    _byFirstKey.Remove(firstKey);
                }

                return true;
            }
        }

        /// <summary>
        /// Moves the value from its old second key to the one its Key now carries.
        /// </summary>
        public bool TryUpdateSecondKey(TSecondKey oldSecondKey, TValue value)
        {
            var newSecondKey = value.Key.Item2;
            lock (_sync)
            {
                if (oldSecondKey != null && _bySecondKey.TryGetValue(oldSecondKey, out var stored) && ReferenceEquals(stored, value))
                {
                    _bySecondKey.Remove(oldSecondKey);
                }

                if (newSecondKey == null || _bySecondKey.ContainsKey(newSecondKey))
                {
                    return false;
                }

                _bySecondKey.Add(newSecondKey, value);
                return true;
            }
        }

        public void Clear()
        {
            lock (_sync)
            {
                _byFirstKey.Clear();
                _bySecondKey.Clear();
            }
        }

        private void RemoveSecondKeyOf(TValue value)
        {
            var secondKey = value.Key.Item2;
            if (secondKey != null && _bySecondKey.TryGetValue(secondKey, out var stored) && ReferenceEquals(stored, value))
            {
                _bySecondKey.Remove(secondKey);
            }
        }

        private static IEqualityComparer<TKey> GetComparer<TKey>(bool caseInsensitiveKeys)
        {
            return caseInsensitiveKeys && typeof(TKey) == typeof(string)
                ? (IEqualityComparer<TKey>)StringComparer.OrdinalIgnoreCase
                : EqualityComparer<TKey>.Default;
        }
    }
}
