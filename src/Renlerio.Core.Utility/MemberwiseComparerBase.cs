/*
 * Orders two instances by running the member comparers in sequence and returning the first nonzero
 * result. The same reference compares as 0, null sorts first, and members that are all equal give
 * 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.Core.Utility
{
    public abstract class MemberwiseComparerBase<T> : Comparer<T>
        where T : class
    {
        protected abstract IEnumerable<Func<T, T, int>> GetMemberComparers();

        public override int Compare(T x, T y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (y is null) return 1;
            if (x is null) return -1;

            return GetMemberComparers().Select(compareMember => compareMember(x, y)).FirstOrDefault(c => c != 0);
        }
    }
}
