// Stand-in for Common.Infrastructure.Common.Collections.Interfaces (outside framework): working replacement, the double-key cache contracts.
using System;

namespace Common.Infrastructure.Common.Collections.Interfaces
{
    /// <summary>
    /// A value that carries both keys it is cached under.
    /// </summary>
    public interface IDoubleKey<TFirstKey, TSecondKey>
    {
        (TFirstKey, TSecondKey) Key { get; }
    }

    /// <summary>
    /// A thread-safe cache whose values can be found by either of their two keys.
    /// </summary>
    public interface IDoubleKeyLazyConcurrentDictionary<TFirstKey, TSecondKey, TValue>
        where TValue : IDoubleKey<TFirstKey, TSecondKey>
    {
        TValue GetOrAddByFirstKey(TFirstKey firstKey, Func<TFirstKey, TValue> valueFactory = null);

        bool TryAdd(TValue value);

        bool TryGetValueByFirstKey(TFirstKey firstKey, out TValue value);

        bool TryGetValueBySecondKey(TSecondKey secondKey, out TValue value);

        bool TryRemove(TValue value, out TValue removed);

        bool TryUpdateSecondKey(TSecondKey oldSecondKey, TValue value);

        void Clear();
    }
}
