/*
 * Maps an ordered pair of strings to a value by packing both into a value tuple that keys one
 * inner Dictionary. Each member builds that tuple through composeKey and forwards the call, so (a,
 * b) and (b, a) are distinct keys.
 */
using System;
using System.Collections.Generic;

namespace Renlerio.Core.Utility.Collections
{
  public class TwoKeyDictionary<V>
  {
    private readonly Dictionary<(string, string), V> _dic;

    public TwoKeyDictionary()
    {
      _dic = new Dictionary<(string, string), V>();
    }

    public void Add(string key1, string key2, V value)
    {
      // Dictionary.Add throws if this same pair is already present.
      _dic.Add(composeKey(key1, key2), value);
    }

    public V this[string key1, string key2]
    {
      get { return _dic[composeKey(key1, key2)]; }
    }

    public bool ContainsKey(string key1, string key2)
    {
      return _dic.ContainsKey(composeKey(key1, key2));
    }

    public bool TryGetValue(string key1, string key2, out V value)
    {
      return _dic.TryGetValue(composeKey(key1, key2), out value);
    }

    public void Clear()
    {
      _dic.Clear();
    }

    private (string, string) composeKey(string key1, string key2)
    {
      return (key1, key2);
    }
  }
}
