/*
 * A ConcurrentDictionary whose string keys compare case-insensitively under the invariant culture,
 * with an Add method so it can be filled like a plain dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Renlerio.Core.Utility.Collections
{
    public class ConcurrentCaseInsensitiveDictionary<V> : ConcurrentDictionary<string, V>
    {
        public ConcurrentCaseInsensitiveDictionary() : base(StringComparer.InvariantCultureIgnoreCase) { } 

        public ConcurrentCaseInsensitiveDictionary(IEnumerable<KeyValuePair<string, V>> collection) : base(collection, StringComparer.InvariantCultureIgnoreCase) { }

        // Add method to manage Case
        public void Add(string key, V value)
        {
            // Assigning through the indexer means a repeated key, in any casing, replaces the
            // stored value instead of throwing.
            this[key] = value;
        }
    }
}
