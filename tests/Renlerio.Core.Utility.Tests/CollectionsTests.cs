/*
 * These tests check the behaviour of the collection helpers that callers rely on. They cover
 * case-insensitive dictionaries and their builder, an index-returning unique set, a key-ordered
 * list, a two-key dictionary, and delimited-string builders. KeyedTable gets the longest test: a
 * grid of values addressed by row key and column name or by numeric index. That test runs as one
 * sequence in which each added column or row changes the shape seen by the later asserts, and it
 * ends by walking through the different Clear behaviours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility.Collections;
using Xunit;

namespace Renlerio.Core.Utility.Tests
{
    public class CollectionsTests
    {
        [Fact]
        public void J22_CaseInsensitiveDictionaries()
        {
            // Lookups ignore case. SafeGetValue returns the given fallback for a missing key, or
            // the type default when no fallback is passed.
            var dict = new CaseInsensitiveDictionary<int> { ["One"] = 1 };
            Assert.Equal(1, dict["ONE"]);
            Assert.Equal(1, dict.SafeGetValue("one", -1));
            Assert.Equal(-1, dict.SafeGetValue("two", -1));
            Assert.Equal(0, dict.SafeGetValue("two"));

            var concurrent = new ConcurrentCaseInsensitiveDictionary<int>();
            // Add on the concurrent variant replaces the value of a key that differs only in case
            // instead of throwing, so one entry holding 2 remains.
            concurrent.Add("Key", 1);
            concurrent.Add("KEY", 2);
            Assert.Single(concurrent);
            Assert.Equal(2, concurrent["key"]);

            var lengths = new[] { "a", "bb" }.ToCaseInsensitiveDictionary(s => s, s => s.Length);
            Assert.Equal(2, lengths["BB"]);
            // Building from items whose keys differ only in case throws. A null source or a null
            // selector throws ArgumentNullException.
            Assert.Throws<ArgumentException>(() => new[] { "a", "A" }.ToCaseInsensitiveDictionary(s => s, s => s));
            Assert.Throws<ArgumentNullException>(() => ((string[])null).ToCaseInsensitiveDictionary(s => s, s => s));
            Assert.Throws<ArgumentNullException>(() => new[] { "a" }.ToCaseInsensitiveDictionary(null, s => s));
            Assert.Throws<ArgumentNullException>(() => new[] { "a" }.ToCaseInsensitiveDictionary<string, string>(s => s, null));

            Assert.Equal(("k", 3), new KeyValuePair<string, int>("k", 3).ConvertToTuple());
        }

        [Fact]
        public void J23_KeySetKeepsUniqueItemsWithStableIndices()
        {
            var set = new KeySet<string>();

            // Add returns the new item's index, or -1 for a duplicate. Indices follow insertion
            // order and can be used with the indexer.
            Assert.Equal(0, set.Add("a"));
            Assert.Equal(1, set.Add("b"));
            Assert.Equal(-1, set.Add("a"));
            // TryAdd reports a duplicate by returning false and passing out -1.
            Assert.False(set.TryAdd("b", out var index));
            Assert.Equal(-1, index);
            Assert.True(set.TryAdd("c", out index));
            Assert.Equal(2, index);
            Assert.Equal(1, set.IndexOf("b"));
            Assert.Equal(-1, set.IndexOf("z"));
            Assert.Equal("c", set[2]);
            Assert.Equal(new[] { "a", "b", "c" }, set);

            set.Clear();
            Assert.Equal(0, set.Count);
            Assert.False(set.Contains("a"));
        }

        [Fact]
        public void J24_KeyedListKeepsCaseInsensitiveKeysInOrder()
        {
            var list = new KeyedList<int>();
            // Keys compare without regard to case. TryAdd returns false on a duplicate, whereas
            // Add throws ArgumentException.
            list.Add("One", 1);
            list.Add("Two", 2);

            Assert.False(list.TryAdd("ONE", 9));
            Assert.True(list.TryAdd("Three", 3));
            Assert.Throws<ArgumentException>(() => list.Add("TWO", 5));
            Assert.Equal(2, list["two"]);
            // The int indexer reads by insertion position, so [2] is the value of "Three".
            Assert.Equal(3, list[2]);
            Assert.True(list.ContainsKey("THREE"));
            Assert.True(list.ContainsValue(2));
            Assert.True(list.TryGetValue("one", out var one));
            Assert.Equal(1, one);
            Assert.Equal(new[] { "One", "Two", "Three" }, list.Keys);
            Assert.Equal(new[] { 1, 2, 3 }, list);
            Assert.Equal(3, list.KeyValuePairs.Count());

            // Removing a key also closes the gap, so later entries keep their relative order in
            // both Keys and Values.
            Assert.True(list.Remove("Two"));
            Assert.False(list.Remove("Two"));
            Assert.Equal(new[] { "One", "Three" }, list.Keys);
            Assert.Equal(new[] { 1, 3 }, list.Values);
        }

        [Fact]
        public void J24_KeyedListRemoveTakesOutTheStoredKey()
        {
            var list = new KeyedList<int>();
            list.Add("One", 1);

            // Removing with a different casing still takes out the stored "One" key.
            Assert.True(list.Remove("one"));

            Assert.Empty(list.Keys);
            Assert.Equal(0, list.Count);

            list.Add("a", 1);
            list.Add("b", 2);
            // The values at "a" and "c" are equal. Removing "c" leaves [1, 2], which shows that
            // removal goes by the key's position and not by the first matching value.
            list.Add("c", 1);
            Assert.True(list.Remove("c"));
            Assert.Equal(new[] { 1, 2 }, list);
        }

        [Fact]
        public void J25_KeyedTableColumnsAndRowsByNameAndIndex()
        {
            // Columns A and B, rows r1 and r2. Numeric access takes the row index first and the
            // column second, so (0, 1) is r1/B.
            var table = new KeyedTable<int>(new[] { "A", "B" }, new[] { "r1", "r2" });
            Assert.Equal((2, 2), (table.ColumnCount, table.RowCount));

            table.SetValue("r1", "B", 5);
            Assert.Equal(5, table.GetValue(0, 1));
            table[1, 0] = 7;
            Assert.Equal(7, table["r2", "A"]);
            table["r2", "B"] = 8;
            Assert.Equal(8, table.GetValue("r2", "B"));

            // AddColumn returns the new column's index and fills that column in every existing row
            // with 9. r1 keeps 0 in A because A was never set.
            Assert.Equal(2, table.AddColumn("C", 9));
            Assert.Equal(new[] { 0, 5, 9 }, table.GetRow("r1"));
            // The factory gets (row, column), so row 1 in column 3 gets 1*10+3 = 13.
            Assert.Equal(3, table.AddColumn("D", (row, col) => row * 10 + col));
            Assert.Equal(new[] { 7, 8, 9, 13 }, table.GetRow(1));
            Assert.Equal(4, table.AddColumn("E"));
            // AddRow returns the new row's index. A row added without values is filled with zeros
            // for all five columns.
            Assert.Equal(2, table.AddRow("r3", new[] { 1, 2, 3, 4, 5 }));
            Assert.Equal(3, table.AddRow("r4"));
            Assert.Equal(new[] { 0, 0, 0, 0, 0 }, table.GetRow("r4"));
            // A duplicate column name and a blank row key are both rejected with -1.
            Assert.Equal(-1, table.AddColumn("A"));
            Assert.Equal(-1, table.AddRow(" "));

            Assert.True(table.TrySetValue("r4", "E", 6));
            Assert.True(table.TrySetValue(3, 0, 4));
            // Try methods fail on an out-of-range index or an unknown key, and a failed
            // TryGetValue passes out the default 0.
            Assert.False(table.TrySetValue(9, 0, 1));
            Assert.False(table.TrySetValue("nope", "A", 1));
            Assert.True(table.TryGetValue("r4", "E", out var found));
            Assert.Equal(6, found);
            Assert.True(table.TryGetValue(3, 0, out found));
            Assert.Equal(4, found);
            Assert.False(table.TryGetValue("nope", "A", out var missing));
            Assert.Equal(0, missing);
            // The indexer returns the default for out-of-range indices instead of throwing, and
            // GetRow returns an empty array for an unknown key.
            Assert.Equal(0, table[9, 9]);
            Assert.Empty(table.GetRow("nope"));

            Assert.Equal(new[] { "A", "B", "C", "D", "E" }, table.EnumColumns());
            Assert.Equal(new[] { "r1", "r2", "r3", "r4" }, table.EnumRowKeys());
            var (key, row) = table.EnumRows().ElementAt(2);
            Assert.Equal("r3", key);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, row);
            Assert.Equal(("B", "r2"), (table.GetColumnName(1), table.GetRowKey(1)));
            // Names and keys looked up by an out-of-range index come back as null.
            Assert.Null(table.GetColumnName(9));
            Assert.Null(table.GetRowKey(-1));
            Assert.Equal((3, 2), (table.GetColumnIndex("D"), table.GetRowIndex("r3")));
            Assert.True(table.HasColumn("C") && table.HasRow("r4"));

            // Data clears the cell storage but keeps the row keys. That is why setting (0, 0)
            // fails while RowCount stays 4.
            table.Clear(KeyedTableClearBehavior.Data);
            Assert.False(table.TrySetValue(0, 0, 1));
            Assert.Equal(4, table.RowCount);
            // Keys removes the rows and keeps the columns; Columns then removes the columns; All
            // resets both counts.
            table.Clear(KeyedTableClearBehavior.Keys);
            Assert.Equal((5, 0), (table.ColumnCount, table.RowCount));
            table.Clear(KeyedTableClearBehavior.Columns);
            Assert.Equal(0, table.ColumnCount);
            table.Clear(KeyedTableClearBehavior.All);
            Assert.Equal((0, 0), (table.ColumnCount, table.RowCount));

            // AddRows skips the repeated "only" and the empty key. With no columns defined, the
            // one row that is added has null data.
            table.AddRows(new[] { "only", "only", "" });
            Assert.Equal(new (string, int[])[] { ("only", null) }, table.EnumRows());
        }

        [Fact]
        public void J26_TwoKeyDictionary()
        {
            var dict = new TwoKeyDictionary<int>();
            // Key order matters: ("a","b") and ("b","a") are separate entries, and adding an
            // existing pair throws.
            dict.Add("a", "b", 1);
            dict.Add("b", "a", 2);

            Assert.Equal(1, dict["a", "b"]);
            Assert.Equal(2, dict["b", "a"]);
            Assert.True(dict.ContainsKey("a", "b"));
            Assert.False(dict.ContainsKey("a", "c"));
            Assert.True(dict.TryGetValue("b", "a", out var value));
            Assert.Equal(2, value);
            Assert.Throws<ArgumentException>(() => dict.Add("a", "b", 3));

            dict.Clear();
            Assert.False(dict.ContainsKey("a", "b"));
        }

        [Fact]
        public void J27_DelimitedStringBuildParseAppendAndLengths()
        {
            // The default delimiter is ",", and empty items still get a field. ExcludeDelimiter
            // drops null items entirely.
            Assert.Equal("a,,b", DelimitedString.Build(new[] { "a", "", "b" }));
            Assert.Equal("a;b", DelimitedString.Build(new[] { "a", null, "b" }, ";", NullEmptyTreatment.ExcludeDelimiter));

            var parsed = DelimitedString.Parse("x|y||z", "|");
            Assert.Equal(new[] { "x", "y", "", "z" }, parsed);
            // TotalLength counts the item lengths plus the delimiters between them: 1+1+0+1 plus 3
            // delimiters = 6.
            Assert.Equal((3, 6), (parsed.Length, parsed.TotalLength));
            // Contains ignores case unless a comparison is passed.
            Assert.True(parsed.Contains("Y"));
            Assert.False(parsed.Contains("Y", StringComparison.Ordinal));

            var excluded = DelimitedString.Parse("x|y||z", "|", NullEmptyTreatment.ExcludeDelimiter);
            Assert.Equal("x|y|z", excluded.ToString());
            Assert.Equal(5, excluded.TotalLength);
            // Under ExcludeDelimiter the null append and the "" in the range add nothing, and a
            // false condition appends nothing. Only "w" is added.
            excluded.Append(null);
            excluded.AppendIfTrue(false, "no");
            excluded.AppendRangeIfTrue(true, new[] { "w", "" });
            Assert.Equal("x|y|z|w", excluded.ToString());

            var included = new DelimitedString();
            // With the default treatment a null becomes an empty field, so the output is ",b" and
            // index 1 holds "b".
            included.Append(null);
            included.AppendIfTrue(true, "b");
            Assert.Equal((",b", "b"), (included.ToString(), included[1]));
            included.Clear();
            Assert.Equal(("", 0), (included.ToString(), included.TotalLength));
            Assert.Empty(DelimitedString.Parse(null));
        }

        [Fact]
        public void J27_UniqueDelimitedStringKeepsCaseInsensitiveItemsAndSplitsByLength()
        {
            var unique = new UniqueDelimitedString();
            // Duplicates are found without regard to case, and the first spelling is kept. An
            // empty string counts as an item here, which gives the trailing comma.
            unique.Append("Alpha");
            unique.Append("ALPHA");
            unique.Append("beta");
            unique.Append("");
            Assert.Equal("Alpha,beta,", unique.ToString());

            // This constructor takes the null/empty treatment first and then the delimiter, so
            // null items are dropped and items are joined by ", ".
            var parts = new UniqueDelimitedString(NullEmptyTreatment.ExcludeDelimiter, ", ");
            foreach (var item in new[] { "aa", "bb", null, "cc", "BB" })
                parts.Append(item);
            parts.AppendIfTrue(true, "dd");
            parts.AppendIfTrue(false, "ee");

            Assert.Equal("aa, bb, cc, dd", parts.ToString());
            // EnumParts splits whole items into parts no longer than the given length. "aa, bb" is
            // exactly 6, and adding ", cc" would exceed that, so a new part begins.
            Assert.Equal(new[] { "aa, bb", "cc, dd" }, parts.EnumParts(6));
            Assert.Equal(new[] { "aa, bb, cc, dd" }, parts.EnumParts(100));
        }
    }
}
