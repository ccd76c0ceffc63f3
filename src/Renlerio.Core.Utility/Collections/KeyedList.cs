/*
 * Keeps string-keyed values in insertion order with case-insensitive lookup by holding three
 * parallel stores: key and value lists that share indices, and a case-insensitive dictionary for
 * lookups. Every change must update all three together so that positional access, Keys and Values
 * stay in step.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;

namespace Renlerio.Core.Utility.Collections
{
    [DebuggerStepThrough]
    public sealed class KeyedList<T> : IEnumerable<T>, IEnumerable<KeyValuePair<string, T>>
    {
        #region -- Fields

        private readonly List<string> _keys = new List<string>();
        private readonly List<T> _values = new List<T>();
        private readonly Dictionary<string, T> _dict = new CaseInsensitiveDictionary<T>();

        #endregion

        #region -- Accessors

        public void Add(string key, T value)
        {
            // The dictionary is updated first so that a duplicate key, in any casing, throws
            // before either list changes, which keeps the three stores aligned.
            _dict.Add(key, value);
            _keys.Add(key);
            _values.Add(value);
        }

        public bool TryAdd(string key, T value)
        {
            if (_dict.ContainsKey(key))
                return false;

            Add(key, value);
            return true;
        }

        public bool Remove(string key)
        {
            if (!_dict.ContainsKey(key))
                return false;

            // The list position is found before anything is removed so that the same index can be
            // dropped from both lists.
            var index = _keys.FindIndex(k => k.IsEqualTo(key));
            _dict.Remove(key);
            _keys.RemoveAt(index);
            _values.RemoveAt(index);
            return true;
        }

        #endregion

        #region -- Indexers

        public int Count => _values.Count;

        public T this[int index] => _values[index];

        public T this[string key] => _dict[key];

        #endregion

        #region -- Methods

        public bool TryGetValue(string key, out T result)
        {
            return _dict.TryGetValue(key, out result);
        }

        public bool ContainsKey(string key)
        {
            return _dict.ContainsKey(key);
        }

        public bool ContainsValue(T value)
        {
            // Scans the value list linearly using the default equality of T.
            return _values.Contains(value);
        }

        #endregion

        #region -- Enumerators

        public IEnumerable<string> Keys => _keys;

        public IEnumerable<T> Values => _values;

        /// <summary>
        /// This property and the pair enumerator read the dictionary, so unlike Keys and Values
        /// their order is not guaranteed to follow insertion.
        /// </summary>
        public IEnumerable<KeyValuePair<string, T>> KeyValuePairs => _dict;

        #endregion


        IEnumerator<KeyValuePair<string, T>> IEnumerable<KeyValuePair<string, T>>.GetEnumerator()
        {
            return _dict.GetEnumerator();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
