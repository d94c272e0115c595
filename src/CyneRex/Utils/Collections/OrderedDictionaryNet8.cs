/*
 * Keeps key/value pairs in insertion order by pairing a Dictionary for lookups with a List of keys
 * for order. Every change updates both and clears the cached values list. Enumeration, Keys,
 * Values and ToList all walk the key list and fetch each value from the dictionary, so they report
 * pairs in the order keys were first added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CyneRex.Utils.Collections
{
    /// <summary>
    /// .NET 8 compatible 替代方案（IDictionary 又出篓子了）
    /// </summary>
    public class OrderedDictionaryNet8<TKey, TValue> : IEnumerable
    {
        /// <summary>
        /// _dict and _keys must hold the same set of keys; _keys gets no duplicates because each
        /// add path checks _dict first.
        /// </summary>
        private readonly Dictionary<TKey, TValue> _dict = new Dictionary<TKey, TValue>();
        private readonly List<TKey> _keys = new List<TKey>();
        /// <summary>
        /// Lazily built list of values in key order; null means stale, and the next read of Values
        /// rebuilds it.
        /// </summary>
        private ICollection<TValue> _cacheValues;

        // 索引器
        public TValue this[TKey key]
        {
            get => _dict[key];
            set
            {
                if (IsReadOnly)
                    throw new InvalidOperationException("Read only");

                // Overwriting an existing key keeps its original position and only a new key is
                // appended, e.g. setting b on a,b,c leaves the order a,b,c.
                if (!_dict.ContainsKey(key))
                    _keys.Add(key);

                _dict[key] = value;
                _cacheValues = null;
            }
        }

        // 键集合
        public ICollection<TKey> Keys => _keys.AsReadOnly();

        // 值集合
        public ICollection<TValue> Values
        {
            get
            {
                if (_cacheValues == null)
                {
                    // Built from _keys rather than _dict.Values so the values follow insertion
                    // order.
                    _cacheValues = _keys.ConvertAll(key => _dict[key]);
                }
                return _cacheValues;
            }
        }

        // 元素数量
        public int Count => _dict.Count;

        // 只读属性
        public bool IsReadOnly => false;

        // 添加元素
        public void Add(TKey key, TValue value)
        {
            if (IsReadOnly)
                throw new InvalidOperationException("Read only");

            if (_dict.ContainsKey(key))
                throw new ArgumentException("Key already exists");

            _dict[key] = value;
            _keys.Add(key);
            _cacheValues = null;
        }

        // 批量添加
        public void AddRange(IEnumerable<KeyValuePair<TKey, TValue>> collection)
        {
            if (IsReadOnly)
                throw new InvalidOperationException("Read only");

            // Reset first, so a duplicate key that throws below leaves no stale cache.
            _cacheValues = null;
            // Pairs are added one at a time, so if a duplicate key appears partway, the earlier
            // pairs stay added and the rest are not; a key repeated inside the collection itself
            // also throws.
            foreach (var item in collection)
            {
                if (_dict.ContainsKey(item.Key))
                    throw new ArgumentException("Key already exists");

                _dict[item.Key] = item.Value;
                _keys.Add(item.Key);
            }
        }

        // 删除元素
        public bool Remove(TKey key)
        {
            if (IsReadOnly)
                throw new InvalidOperationException("Read only");

            if (!_dict.Remove(key))
                return false;

            // List.Remove scans the key list, so removal costs time in proportion to Count.
            _keys.Remove(key);
            _cacheValues = null;
            return true;
        }

        // 按键值对删除
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            if (IsReadOnly)
                throw new InvalidOperationException("Read only");

            // Only the key is used; the pair is removed whatever its stored value.
            return Remove(item.Key);
        }

        // 清空字典
        public void Clear()
        {
            if (IsReadOnly)
                throw new InvalidOperationException("Read only");

            _dict.Clear();
            _keys.Clear();
            _cacheValues = null;
        }

        // 判断键是否存在
        public bool ContainsKey(TKey key) => _dict.ContainsKey(key);

        // 尝试获取值
        public bool TryGetValue(TKey key, out TValue value)
        {
            if (_dict.TryGetValue(key, out var result))
            {
                value = result;
                return true;
            }
            value = default;
            return false;
        }

        public List<KeyValuePair<TKey, TValue>> ToList()
        {
            // The cast goes through the non-generic enumerator, which forwards to the generic one,
            // so the list is in key order.
            return Enumerable.ToList(Enumerable.Cast<KeyValuePair<TKey, TValue>>(this));
        }

        // 枚举器
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Changing only the value of an existing key while enumerating is allowed, but adding
            // or removing a key changes _keys and makes the list's enumerator throw on its next
            // step.
            foreach (var key in _keys)
            {
                yield return new KeyValuePair<TKey, TValue>(key, _dict[key]);
            }
        }

        // 显式实现接口
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        // 键值对辅助方法
        public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        /// <summary>
        /// Both the key and the value must match, with values compared by the default equality
        /// comparer.
        /// </summary>
        public bool Contains(KeyValuePair<TKey, TValue> item) =>
            _dict.TryGetValue(item.Key, out var val) &&
            EqualityComparer<TValue>.Default.Equals(val, item.Value);

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            // The array needs room for Count items from arrayIndex; otherwise the indexer throws
            // after the earlier items are written.
            foreach (var item in this)
            {
                array[arrayIndex++] = item;
            }
        }
    }
}
