/*
 * A string-keyed Dictionary whose public constructors install the invariant-culture, case-ignoring
 * comparer, so "Key" and "KEY" address the same entry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Renlerio.Core.Utility.Collections
{
    public class CaseInsensitiveDictionary<V> : Dictionary<string, V>
    {
        public CaseInsensitiveDictionary() : base(StringComparer.InvariantCultureIgnoreCase) { }

        public CaseInsensitiveDictionary(int capacity) : base(capacity, StringComparer.InvariantCultureIgnoreCase) { }

        /// <summary>
        /// Copying a source whose keys differ only in case throws, because those keys become
        /// duplicates here.
        /// </summary>
        public CaseInsensitiveDictionary(IDictionary<string, V> dictionary) : base(dictionary, StringComparer.InvariantCultureIgnoreCase) { }

        protected CaseInsensitiveDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
