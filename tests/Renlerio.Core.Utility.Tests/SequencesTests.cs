/*
 * Exercises the IEnumerableExt sequence helpers, tree walks over parent links or child selectors,
 * and per-item capture of results and exceptions. The data is small and literal, so each expected
 * output can be traced by hand. Node adds itself to its parent's Children, so the Parent link and
 * the child lists describe the same tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Renlerio.Core.Utility.Tests
{
    public class SequencesTests
    {
        [Fact]
        public void J28_SequenceHelpers()
        {
            var numbers = new[] { 5, 8, 3, 8 };
            Assert.Equal(1, numbers.FirstIndexOf(n => n == 8));
            // The second argument is the index to start from: searching from index 2, the next 8
            // is at index 3.
            Assert.Equal(3, numbers.FirstIndexOf(n => n == 8, 2));
            Assert.Equal(-1, numbers.FirstIndexOf(n => n == 9));
            Assert.True(numbers.TryFirst(n => n < 5, out var small));
            Assert.Equal(3, small);
            Assert.False(numbers.TryFirst(n => n > 10, out var none));
            // On failure TryFirst still assigns the out value, which is the default 0 for int.
            Assert.Equal(0, none);

            Assert.Equal(new[] { 1, 2, 3 }, new List<IEnumerable<int>> { new[] { 1 }, new[] { 2, 3 } }.ConcatAll());
            Assert.Equal(new[] { 1, 2, 3 }, IEnumerableExt.ConcatAll(new[] { 1 }, new[] { 2, 3 }));
            Assert.Equal(new[] { 1, 2, 3 }, new[] { 1 }.ConcatAll(new[] { new[] { 2 }, new[] { 3 } }));
            Assert.Equal(new[] { 1, 2, 3 }, new List<IEnumerable<int>> { new[] { 1, 2 }, new[] { 3 } }.Flatten());
            Assert.Equal(new[] { 5 }, 5.ToEnumerable());
            Assert.Equal(new[] { 1, 2 }, IEnumerableExt.ToEnumerable(1, 2));

            var set = new HashSet<int> { 1 };
            // AddRange adds through the set, so the duplicate 1 is dropped and the set holds 1 and
            // 2.
            set.AddRange(new[] { 1, 2 });
            Assert.Equal(new[] { 1, 2 }, set.OrderBy(x => x));

            Assert.False(numbers.AllUniqueValues());
            Assert.True(new[] { 1, 2 }.AllUniqueValues());
            // The key selector decides uniqueness: "a" and "A" both map to "a", so the values are
            // not unique.
            Assert.False(new[] { "a", "A" }.AllUniqueValues(s => s.ToLowerInvariant()));

            var sum = 0;
            numbers.ForEach(n => sum += n);
            Assert.Equal(24, sum);
            var pairs = new List<string>();
            new[] { "a", "b" }.ForEachWithIndex((s, i) => pairs.Add(s + i));
            Assert.Equal(new[] { "a0", "b1" }, pairs);

            Assert.Equal(new[] { 3, 2, 1 }, new List<int> { 1, 2, 3 }.EnumReverse());
            Assert.Equal(new[] { 3, 2, 1 }, new[] { 1, 2, 3 }.EnumReverse());
            // The factory produces a separator between each pair of items, never before the first
            // or after the last.
            Assert.Equal(new[] { 1, 0, 2, 0, 3 }, new[] { 1, 2, 3 }.Intersperse<int, int>(() => 0));
            Assert.Equal(new[] { 0, 1, 4 }, IEnumerableExt.Generate(3, i => i * i));
            Assert.Equal(new[] { "a", "b" }, new[] { "a", "A", "b" }.Distinct(s => s.ToLowerInvariant()));
            // Null keys compare as equal, so ("b", null) is dropped as a repeat of ("a", null).
            // Only the first item for each key is kept.
            Assert.Equal(new[] { "a", "c" }, new[] { ("a", (string)null), ("b", null), ("c", "x") }.Distinct(p => p.Item2).Select(p => p.Item1));
            Assert.Equal("5:8:3:8", numbers.StringJoin());
            Assert.Equal("x, null", new[] { "x", null }.StringJoin(s => s ?? "null", ", "));
            // The last chunk holds the remainder: five items in pairs give two full chunks, then
            // [5].
            Assert.Equal(new[] { new[] { 1, 2 }, new[] { 3, 4 }, new[] { 5 } }, IEnumerableExt.Chunk(new[] { 1, 2, 3, 4, 5 }, 2));
            Assert.Equal(new[] { (0, "a"), (1, "b") }, new[] { "a", "b" }.Indexed());
            // Extremes returns (min, max), which for 4, -2 and 9 is (-2, 9).
            Assert.Equal((-2, 9), new[] { 4, -2, 9 }.Extremes());
            Assert.True(new[] { 2, 2 }.AllEqual());
            Assert.True(new int[0].AllEqual());
            Assert.False(new[] { 2, 3, 2 }.AllEqual());
            Assert.True(new[] { "a", "A" }.AllEqual(StringComparer.OrdinalIgnoreCase));
        }

        private sealed class Node : IParentedNode
        {
            public Node(string name, Node parent = null)
            {
                Name = name;
                Parent = parent;
                // Adding to the parent inside the constructor keeps Children in construction
                // order, and that order is the sibling order the walks report.
                parent?.Children.Add(this);
            }

            public string Name { get; }
            public IParentedNode Parent { get; }
            public List<Node> Children { get; } = new List<Node>();
        }

        [Fact]
        public void J29_TreeWalksBreadthAndDepthFirst()
        {
            var root = new Node("root");
            var a = new Node("a", root);
            var b = new Node("b", root);
            var nodes = new List<Node> { root, a, b, new Node("a1", a), new Node("a2", a), new Node("b1", b) };

            // EnumDescendants finds children in the flat list by their Parent links and yields
            // them level by level. The root is left out unless includeRoot is set, and a null root
            // yields nothing.
            Assert.Equal(new[] { "a", "b", "a1", "a2", "b1" }, nodes.EnumDescendants(root).Select(n => n.Name));
            Assert.Equal(new[] { "a", "a1", "a2" }, nodes.AsEnumerable().EnumDescendants(a, includeRoot: true).Select(n => n.Name));
            Assert.Empty(nodes.EnumDescendants(null));

            Assert.Equal(new[] { "root", "a", "b", "a1", "a2", "b1" }, root.WalkHierarchy(n => n.Children).Select(n => n.Name));
            // DepthFirst yields each node after its descendants and visits the last child first:
            // b's subtree (b1, b), then a's (a2, a1, a), then root.
            Assert.Equal(new[] { "b1", "b", "a2", "a1", "a", "root" }, root.WalkHierarchy(n => n.Children, HierarchyWalkPattern.DepthFirst).Select(n => n.Name));
            Assert.Equal(new[] { "a", "b", "a1", "a2", "b1" }, new[] { a, b }.WalkHierarchies(n => n.Children).Select(n => n.Name));
            Assert.Equal(new[] { "a2", "a1", "a", "b1", "b" }, new[] { a, b }.WalkHierarchies(n => n.Children, HierarchyWalkPattern.DepthFirst).Select(n => n.Name));
            // ToList is needed because the pattern is only checked once the walk is enumerated.
            Assert.Throws<ArgumentException>(() => root.WalkHierarchy(n => n.Children, (HierarchyWalkPattern)9).ToList());
        }

        [Fact]
        public void J30_DelegateGivesAResultOrTheExceptionForEachItem()
        {
            var parsed = new[] { "1", "x", "3" }.Delegate(s => int.Parse(s)).ToList();
            Assert.Equal(new[] { true, false, true }, parsed.Select(r => r.HasResult));
            Assert.Equal(3, parsed[2].Result);
            Assert.IsType<FormatException>(parsed[1].Exception);

            var running = new[] { 1, 2, 3 }.DelegateWithCascadingState<int, int, int>(
                (item, total) => item == 2 ? throw new InvalidOperationException() : (item + total, item + total), 10).ToList();
            Assert.Equal(11, running[0].Result);
            Assert.IsType<InvalidOperationException>(running[1].Exception);
            Assert.Equal(14, running[2].Result);
        }
    }
}
