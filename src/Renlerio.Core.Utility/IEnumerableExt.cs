/*
 * LINQ-style extension methods over sequences: searching, concatenation, uniqueness and equality
 * checks, reversed and interspersed enumeration, chunking, tree and hierarchy walks, and per-item
 * delegate calls that capture exceptions as IterableDelegateResult values. Many are iterators, so
 * their bodies, including delegate calls and argument checks, run only as the result is
 * enumerated. WalkHierarchy and WalkHierarchies share one engine, ExtractFromPatternWalk. It
 * drives a stack or a queue that ResolveWalkPatternActors creates and exposes through a pair of
 * inject and extract delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static System.String;

namespace Renlerio.Core.Utility
{
    public static class IEnumerableExt
    {
        /// <summary>
        /// Returns the absolute index of the first match at or after startIndex, or -1 when there
        /// is none. Example: for [a,b,c,b] with x==b and startIndex 2, Skip gives c,b, and b
        /// matches at intIndex 1, so the result is 1+2=3.
        /// </summary>
        public static int FirstIndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate, int startIndex = 0)
        {
            var intReturn = -1;
            var intIndex = 0;

            foreach (var item in source.Skip(startIndex))
            {
                if (predicate.Invoke(item))
                {
                    intReturn = (intIndex + startIndex);
                    break;
                }
                intIndex++;
            }

            return intReturn;
        }

        /// <summary>
        /// The bool tells a matched default value apart from no match at all. When it is false,
        /// result is left at default(T).
        /// </summary>
        public static bool TryFirst<T>(this IEnumerable<T> source, Func<T, bool> predicate, out T result)
        {
            var blnReturn = false;

            result = default(T);

            foreach (var x in source)
            {
                if (predicate.Invoke(x))
                {
                    result = x;
                    blnReturn = true;
                    break;
                }
            }

            return blnReturn;
        }

        public static IEnumerable<T> ConcatAll<T>(this IEnumerable<IEnumerable<T>> source)
        {
            // Aggregate only nests Concat calls, so no inner sequence is read until the result is
            // enumerated. An empty source gives an empty sequence.
            return source.Aggregate(Enumerable.Empty<T>(), (all, next) => all.Concat(next));
        }

        public static IEnumerable<T> ConcatAll<T>(params IEnumerable<T>[] sources)
        {
            // The cast routes the array to the sequence-of-sequences overload above.
            return ConcatAll((IEnumerable<IEnumerable<T>>)sources);
        }
        public static IEnumerable<T> ConcatAll<T>(this IEnumerable<T> @base, IEnumerable<IEnumerable<T>> toConcat)
        {
            // Appends each sequence in toConcat after @base in order, and stays lazy as well.
            return toConcat.Aggregate(@base, (all, next) => all.Concat(next));
        }

        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            yield return item;
        }

        /// <summary>
        /// The params array itself is returned, so an array the caller passes directly comes back
        /// as the same instance.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(params T[] items) => items;

        public static void AddRange<T>(this HashSet<T> hashSet, IEnumerable<T> items)
        {
            foreach (var item in items)
                hashSet.Add(item);
        }

        public static bool AllUniqueValues<T>(this IEnumerable<T> source)
        {
            var values = new HashSet<T>();
            // All stops at the first item whose Add returns false, which is the first repeat.
            // Example: [1,2,1] returns false at the third item, and an empty source returns true.
            return source.All(item => values.Add(item));
        }

        public static bool AllUniqueValues<T, V>(this IEnumerable<T> source, Func<T, V> predicate)
        {
            var values = new HashSet<V>();
            // The delegate works as a key selector: two items whose selected values are equal
            // count as duplicates.
            return source.All(item => values.Add(predicate(item)));
        }
        public static IEnumerable<T> Flatten<T>(this IEnumerable<IEnumerable<T>> data)
        {
            return data.SelectMany(set => set);
        }

        /// <summary>
        /// Runs at once rather than lazily, calling the action on each item in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        public static void ForEachWithIndex<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            var i = 0;
            foreach (var item in source)
                action(item, i++);
        }

        #region EnumReverse
        /// <summary>
        /// Reads by index from the end without buffering a copy. The starting index is taken from
        /// Count once, when enumeration begins.
        /// </summary>
        public static IEnumerable<T> EnumReverse<T>(this List<T> source)
        {
            for (var i = source.Count - 1; i >= 0; i--)
            {
                yield return source[i];
            }
        }

        public static IEnumerable<T> EnumReverse<T>(this T[] source)
        {
            for (var i = source.Length - 1; i >= 0; i--)
            {
                yield return source[i];
            }
        }
        #endregion

        public static IEnumerable<T> Intersperse<T, K>(this IEnumerable<T> source, Func<K> fn) where K : T
        {
            // The source is copied to a list unless it already implements IList<T>, so that Count
            // can show when the last item has been reached.
            var items = source as IList<T> ?? source.ToList();
            for (var i = 0; i < items.Count; i++)
            {
                // Example: [a,b,c] yields a, fn(), b, fn(), c, so fn is called once per gap, here
                // twice. An empty or one-item source never calls fn.
                yield return items[i];

                if (i < items.Count - 1)
                    yield return fn();
            }
        }

        /// <summary>
        /// Yields fnPredicate(0) through fnPredicate(count-1). A count of zero or less yields
        /// nothing.
        /// </summary>
        public static IEnumerable<T> Generate<T>(int count, Func<int, T> fnPredicate)
        {
            for (var i = 0; i < count; i++)
            {
                yield return fnPredicate.Invoke(i);
            }
        }

        public static IEnumerable<T> Distinct<T, TIdentity>(this IEnumerable<T> source, Func<T, TIdentity> fnIdentity)
        {
            // Keeps the first item for each identity key, compared through the comparer below.
            return source.Distinct(new DelegateComparer<T, TIdentity>(fnIdentity));
        }
        /// <summary>
        /// Equals and GetHashCode both go through the identity delegate, so items equal under
        /// Equals also share a hash. A null key hashes to 0, and object.Equals treats two null keys
        /// as equal.
        /// </summary>
        private class DelegateComparer<T, TIdentity> : IEqualityComparer<T>
        {
            private readonly Func<T, TIdentity> _fnIdentity;

            public DelegateComparer(Func<T, TIdentity> fnIdentity)
            {
                _fnIdentity = fnIdentity;
            }

            public bool Equals(T x, T y)
            {
                return object.Equals(_fnIdentity(x), _fnIdentity(y));
            }

            public int GetHashCode(T obj)
            {
                return _fnIdentity(obj)?.GetHashCode() ?? 0;
            }
        }


        #region TreeUtilities

        #region EnumDescendants
        public static IEnumerable<T> EnumDescendants<T>(this IEnumerable<T> source, T root, bool includeRoot = false) where T : IParentedNode
        {
            // Copies the source to a list once, because the child search scans it again for every
            // node.
            return EnumDescendants(source.ToList(), root, includeRoot);
        }

        public static IEnumerable<T> EnumDescendants<T>(this List<T> source, T root, bool includeRoot = false) where T : IParentedNode
        {
            // A null root yields nothing, and includeRoot adds the root itself before its
            // descendants.
            if (root != null)
            {
                var toProcess = new Queue<T>();

                if (includeRoot)
                {
                    yield return root;
                }

                // The queue gives breadth-first order: the root's children in source order, then
                // their children, and so on. Each dequeue scans the whole list, so cost grows with
                // node count times list size.
                enqueueChildren(root, source, toProcess);

                while (toProcess.Any())
                {
                    var item = toProcess.Dequeue();

                    yield return item;

                    enqueueChildren(item, source, toProcess);
                }
            }
        }

        private static void enqueueChildren<T>(T parent, List<T> source, Queue<T> queue) where T : IParentedNode
        {
            // A child is matched by ReferenceEquals on Parent, so it counts only when its Parent
            // is the very same instance as this node, not merely an equal one.
            foreach (var item in source.Where(x => object.ReferenceEquals(x.Parent, parent)))
            {
                queue.Enqueue(item);
            }
        }
        #endregion

        #region StringJoin
        public static string StringJoin<T>(this IEnumerable<T> source, Func<T, string> selector = null, string delimiter = ":")
        {
            if (selector == null)
            {
                // The default selector turns null items into empty text. With the default colon
                // delimiter, [1,null,3] becomes "1::3".
                selector = obj => obj?.ToString() ?? Empty;
            }

            return Join(delimiter, source.Select(selector));
        }

        #endregion

        public static IEnumerable<IEnumerable<T>> Chunk<T>(this IEnumerable<T> enumerable, int count)
        {
            var chunk = new List<T>(count);
            foreach (var item in enumerable)
            {
                chunk.Add(item);
                if (chunk.Count != count) continue;
                yield return chunk;
                // A new list follows each full chunk, so chunks already yielded are never changed
                // later. The last, shorter chunk holds the remainder. Example: five items with
                // count 2 give [1,2], [3,4], [5].
                chunk = new List<T>(count);
            }
            if (chunk.Count > 0) yield return chunk;
        }
        /// <summary>
        /// Walks one tree. Breadth-first yields level by level: for root r with children a,b, where
        /// a has child x, the order is r, a, b, x. Depth-first yields each parent after its
        /// children, last child first: b, x, a, r. Because this is an iterator, an invalid pattern
        /// throws only when enumeration starts.
        /// </summary>
        public static IEnumerable<T> WalkHierarchy<T>(this T root, Func<T, IEnumerable<T>> childSelector, HierarchyWalkPattern walkPattern = HierarchyWalkPattern.BreadthFirst)
        {
            WalkPatternInject<T> injectToPattern;
            WalkPatternExtract<T> extractFromPattern;
            (injectToPattern, extractFromPattern) = ResolveWalkPatternActors<T>(walkPattern);

            //#<NOTE> push the root onto the pattern to start the walk.
            injectToPattern(root, ignoreChildren: false);

            foreach (var item in ExtractFromPatternWalk(childSelector, walkPattern, extractFromPattern, injectToPattern))
                yield return item;
        }

        public static IEnumerable<T> WalkHierarchies<T>(this IEnumerable<T> roots, Func<T, IEnumerable<T>> childSelector, HierarchyWalkPattern walkPattern = HierarchyWalkPattern.BreadthFirst)
        {
            WalkPatternInject<T> injectToPattern;
            WalkPatternExtract<T> extractFromPattern;
            (injectToPattern, extractFromPattern) = ResolveWalkPatternActors<T>(walkPattern);

            // Breadth-first queues every root first, so the walk goes level by level across all
            // trees. Depth-first finishes each root's tree before pushing the next root, and
            // reuses the same stack because a walk ends only once it is empty.
            switch (walkPattern)
            {
                //#<NOTE> Push all the roots onto the pattern before the walk starts.
                case HierarchyWalkPattern.BreadthFirst:
                    foreach (var root in roots) injectToPattern(root, ignoreChildren: false);

                    foreach (var item in ExtractFromPatternWalk(childSelector, walkPattern, extractFromPattern, injectToPattern))
                        yield return item;

                    break;

                //#<NOTE> Push each root onto the pattern to start a new descent.
                case HierarchyWalkPattern.DepthFirst:
                    foreach (var root in roots)
                    {
                        injectToPattern(root, ignoreChildren: false);

                        foreach (var item in ExtractFromPatternWalk(childSelector, walkPattern, extractFromPattern, injectToPattern))
                            yield return item;
                    }

                    break;

                default:
                    throw new ArgumentException($"{walkPattern} is not a valid value for {nameof(walkPattern)}");
            }
        }

        private static IEnumerable<T> ExtractFromPatternWalk<T>(Func<T, IEnumerable<T>> childSelector, HierarchyWalkPattern walkPattern, WalkPatternExtract<T> extractFromPattern, WalkPatternInject<T> injectToPattern)
        {
            // The loop ends when the extract delegate reports that the container is empty.
            while (extractFromPattern(out (T item, bool ignoreChildren) current))
            {
                // An entry with ignoreChildren set is a parent being revisited in depth-first
                // order. It is yielded without asking for its children again, so each node is
                // expanded only once.
                if (!current.ignoreChildren)
                {
                    // ToArray makes childSelector's result be enumerated only once.
                    var children = childSelector(current.item).ToArray();

                    if (children.Any())
                    {
                        //#<NOTE> Depth first puts the parent back beneath its children so it is yielded after them.
                        if (walkPattern == HierarchyWalkPattern.DepthFirst)
                        {
                            injectToPattern(current.item, ignoreChildren: true);
                        }

                        // This is the class's own eager ForEach, which pushes children in selector
                        // order; on a stack, the last child comes out first.
                        ForEach(children, child => injectToPattern(child, ignoreChildren: false));

                        if (walkPattern == HierarchyWalkPattern.DepthFirst)
                        {
                            // Skips the yield for now; the parent comes out when its
                            // ignoreChildren entry is popped, after all its children. In
                            // breadth-first order the item is yielded right after its children are
                            // queued.
                            continue;
                        }
                    }
                }

                yield return current.item;
            }
        }

        private static (WalkPatternInject<T> injectToPattern, WalkPatternExtract<T> extractFromPattern) ResolveWalkPatternActors<T>(HierarchyWalkPattern walkPattern)
        {
            switch (walkPattern)
            {
                case HierarchyWalkPattern.DepthFirst:
                    // Each call creates its own container, which the two lambdas share by closure.
                    var stack = new Stack<(T item, bool ignoreChildren)>();

                    var injectToStackAsLifo = new WalkPatternInject<T>((item, ignoreChildren) => stack.Push((item, ignoreChildren)));
                    var extractFromStackAsLifo = new WalkPatternExtract<T>((out (T item, bool ignoreChildren) item) =>
                    {
                        try
                        {
                            // Pop on an empty stack throws InvalidOperationException, and the
                            // catch turns that into false, ending the walk.
                            item = stack.Pop();
                            return true;
                        }
                        catch (InvalidOperationException)
                        {
                            item = default((T, bool));
                            return false;
                        }
                    });
                    return (injectToStackAsLifo, extractFromStackAsLifo);

                case HierarchyWalkPattern.BreadthFirst:
                    var queue = new Queue<(T item, bool ignoreChildren)>();

                    var injectToQueueAsFifo = new WalkPatternInject<T>((item, ignoreChildren) => queue.Enqueue((item, ignoreChildren)));
                    var extractFromQueueAsFifo = new WalkPatternExtract<T>((out (T item, bool ignoreChildren) item) =>
                    {
                        try
                        {
                            // Dequeue on an empty queue throws the same way and is turned into
                            // false.
                            item = queue.Dequeue();
                            return true;
                        }
                        catch (InvalidOperationException)
                        {
                            item = default((T, bool));
                            return false;
                        }
                    });
                    return (injectToQueueAsFifo, extractFromQueueAsFifo);

                default:
                    throw new ArgumentException($"{walkPattern} is not a valid value for {nameof(walkPattern)}");
            }
        }

        #endregion

        #region DelegateWithErrorHandling

        /// <summary>
        /// Calls the delegate lazily, one item at a time. An exception becomes a failed result and
        /// the next item is still processed. Exceptions thrown while enumerating iterations itself
        /// are outside the try and are not caught.
        /// </summary>
        public static IEnumerable<IterableDelegateResult<TResult>> Delegate<TIterable, TResult>(
            this IEnumerable<TIterable> iterations,
            Func<TIterable, TResult> iterationDelegate)
        {
            foreach (var item in iterations)
            {
                IterableDelegateResult<TResult> delegateResult;
                try
                {
                    var result = iterationDelegate(item);
                    delegateResult = new IterableDelegateResult<TResult>(result);
                }
                catch (Exception ex)
                {
                    delegateResult = new IterableDelegateResult<TResult>(ex);
                }
                yield return delegateResult;
            }
        }

        public static IEnumerable<IterableDelegateResult<TResult>> DelegateWithCascadingState<TIterable, TResult, TState>(
            this IEnumerable<TIterable> iterations,
            Func<TIterable, TState, (TResult, TState)> iterationDelegate,
            TState state = default(TState))
        {
            foreach (var item in iterations)
            {
                IterableDelegateResult<TResult> delegateResult;
                try
                {
                    // The state returned by one call is passed to the next. If a call throws, the
                    // state stays unchanged. Example: a running sum starting at 0 over 1, a bad
                    // item, then 3 gives 1, an error, then 4.
                    var (result, newState) = iterationDelegate(item, state);

                    state = newState;

                    delegateResult = new IterableDelegateResult<TResult>(result);
                }
                catch (Exception ex)
                {
                    delegateResult = new IterableDelegateResult<TResult>(ex);
                }
                yield return delegateResult;
            }
        }

        #endregion

        /// <summary>
        /// Pairs each item with its zero-based position, index first.
        /// </summary>
        public static IEnumerable<(int i, T item)> Indexed<T>(this IEnumerable<T> source) => source.Select((x, i) => (i, x));

        /// <summary>
        /// One pass. An empty source returns (int.MaxValue, int.MinValue), so min greater than max
        /// means there were no items.
        /// </summary>
        public static (int min, int max) Extremes(this IEnumerable<int> source)
        {
            var min = int.MaxValue;
            var max = int.MinValue;

            foreach (var item in source)
            {
                if (item < min) min = item;
                if (item > max) max = item;
            }

            return (min, max);
        }

        public static bool AllEqual<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer = null)
        {
            var set = new HashSet<T>(comparer ?? EqualityComparer<T>.Default);

            var i = 0;
            foreach (var item in source)
            {
                set.Add(item);
                if (set.Count > 1)
                {
                    // Stops at the first item that differs, since the answer is already known.
                    break;
                }

                i++;
            }

            // i counts the items read before a second distinct value appeared. Example: [2,2,3]
            // breaks with a set of two and gives false, while an empty source gives i=0 and true.
            return i == 0 || set.Count == 1;
        }
    }
}
