/*
 * These tests check the exact text produced by the Diag formatting helpers and by two small
 * runtime utilities. Diag output follows a "(type) value" pattern and marks null and empty values
 * with "(null)" and "(empty)". List output adds a header line, then one indexed line per item,
 * each starting with the caller's prefix. The other tests check that waiting for a debugger times
 * out when none attaches, and that exception messages are joined across the inner-exception chain.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Renlerio.Core.Utility.Diagnostics;
using Xunit;

namespace Renlerio.Core.Utility.Tests
{
    public class DiagnosticsTests
    {
        /// <summary>
        /// A minimal IDiagnosticOutputable whose debug string starts with the prefix passed in, so
        /// the asserts can show where Diag passes that prefix on.
        /// </summary>
        private sealed class Widget : IDiagnosticOutputable
        {
            public Widget(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public string ToDebugString(string linePrefix = "") => linePrefix + "widget " + Name;
        }

        [Fact]
        public void J31_DateTimeAndNumberInfoUseTheDefaultCulture()
        {
            // The current culture is switched to de-DE so that any formatting taken from it would
            // change the separators. The output still shows en-US. The finally block restores the
            // culture so that later tests on the same thread are not affected.
            var previous = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            try
            {
                // ICU may put a narrow no-break space before "PM".
                Assert.Equal("(DateTime:en-US) 3/5/2024 2:07:09 PM [Utc]", Diag.DateTimeInfo(new DateTime(2024, 3, 5, 14, 7, 9, DateTimeKind.Utc)).Replace('\u202F', ' '));
                Assert.Equal("(int:en-US) 1234", Diag.NumberInfo(1234));
                Assert.Equal("(int?:en-US) (null)", Diag.NumberInfo((int?)null));
                Assert.Equal("(int?:en-US) -7", Diag.NumberInfo((int?)-7));
                Assert.Equal("(long:en-US) 9876543210", Diag.NumberInfo(9876543210L));
                Assert.Equal("(double:en-US) 1.5", Diag.NumberInfo(1.5));
                // Decimal keeps its scale, so 2.50m prints with the trailing zero.
                Assert.Equal("(decimal:en-US) 2.50", Diag.NumberInfo(2.50m));
            }
            finally
            {
                CultureInfo.CurrentCulture = previous;
            }
        }

        [Fact]
        public void J31_DiagnosticStringsOfObjectsEnumsListsAndStrings()
        {
            // The overload that takes a Type uses the string it is given as the value. The
            // overload that takes a lambda formats the value with it, here giving 0x1F for 31.
            Assert.Equal("(Int32) 5", Diag.ObjectInfo(5));
            Assert.Equal("(String) (null)", Diag.ObjectInfo<string>(null));
            Assert.Equal("(Int32) 5", Diag.ObjectInfo(typeof(int), "5"));
            Assert.Equal("(Object) (null)", Diag.ObjectInfo(typeof(object), (object)null));
            Assert.Equal("(Int32) 0x1F", Diag.ObjectInfo(31, n => "0x" + n.ToString("X")));
            // Enums show their name and underlying number, an undefined value shows "(undefined)",
            // and a non-enum argument falls back to the plain object format. Passed as Enum, the
            // runtime enum type is still reported.
            Assert.Equal("(DayOfWeek:Int32) Monday:1", Diag.EnumInfo(DayOfWeek.Monday));
            Assert.Equal("(DayOfWeek:Int32) (undefined):42", Diag.EnumInfo((DayOfWeek)42));
            Assert.Equal("(Int32) 5", Diag.EnumInfo(5));
            Assert.Equal("(DayOfWeek:Int32) Monday:1", Diag.EnumInfo<Enum>(DayOfWeek.Monday));
            Assert.Equal("(Nullable<Int32>) 3", Diag.NullableObjectInfo<int?>(3));
            Assert.Equal("(Nullable<Int32>) (null)", Diag.NullableObjectInfo<int?>(null));
            Assert.Equal("(String) s", Diag.NullableObjectInfo("s"));
            // The prefix reaches the object's own ToDebugString, and the type tag comes first.
            Assert.Equal("(Widget) > widget w", Diag.DiagInfo(new Widget("w"), "> "));

            var nl = Environment.NewLine;
            var widgets = new List<Widget> { new Widget("w1") };
            // The header names the full element type and the item count. Each item line starts
            // with the prefix, and the item itself receives the same prefix. An empty collection
            // gets no colon and no item lines.
            Assert.Equal($"({typeof(Widget).FullName}) (collection of 1 items):{nl}-    0: (Widget) -widget w1{nl}", Diag.DiagListInfo(widgets, "-"));
            Assert.Equal($"(System.Int32) (collection of 1 items):{nl}>    0: (Int32) 7{nl}", Diag.ObjectListInfo(new List<int> { 7 }, ">"));
            Assert.Equal("(System.Int32) (null)", Diag.ObjectListInfo((ICollection<int>)null, ">"));
            Assert.Equal("(System.Int32) (collection of 0 items)", Diag.ObjectListInfo(new List<int>(), ">", n => ""));
            Assert.Equal($"(System.Int32) (array of 2 items):{nl}    0: (Int32) #1{nl}    1: (Int32) #2{nl}", Diag.ObjectListInfo(new[] { 1, 2 }, "", n => "#" + n));
            Assert.Equal("(System.Int32) (null)", Diag.ObjectListInfo((int[])null, "", n => ""));

            // Plain strings are quoted, while null and empty get markers. A custom formatter
            // replaces the quoting.
            Assert.Equal("(null)", Diag.StringInfo(null));
            Assert.Equal("(empty)", Diag.StringInfo(""));
            Assert.Equal("\"abc\"", Diag.StringInfo("abc"));
            Assert.Equal("ABC", Diag.StringInfo("abc", s => s.ToUpperInvariant()));
            // The sensitive variant hides any content behind a fixed text but still tells null and
            // empty apart.
            Assert.Equal("\"[value suppressed]\"", Diag.SensitiveStringInfo("secret"));
            Assert.Equal("(empty)", Diag.SensitiveStringInfo(""));
            Assert.Equal("(null)", Diag.SensitiveStringInfo(null));
            Assert.Equal($"(IList<string>) [2]:{nl}    0: \"a\"{nl}    1: (null){nl}", Diag.StringListInfo(new[] { "a", null }));
            // With false as the third argument, a ruler line is printed and the items are not
            // quoted.
            Assert.Equal($"(IList<string>) [1]:{nl}.       |-------(line contents)------- - - -{nl}.    0: a b{nl}", Diag.StringListInfo(new[] { "a b" }, ".", false));
            Assert.Equal("(IList<string>) (null)", Diag.StringListInfo(null));
            // Each property prints as (Name, value). Non-string values are tagged (Object) and
            // strings are quoted. A string's one listed property is Length.
            Assert.Equal("{ (A, (Object) 1), (B, \"x\") }", Diag.Props(new { A = 1, B = "x" }));
            Assert.Equal("{ (Length, (Object) 2) }", Diag.Props("ab"));
        }

        [Fact]
        public void J32_AwaitAttachmentReturnsAfterTheWaitWithoutADebugger()
        {
            var watch = Stopwatch.StartNew();

            // With no debugger attached, the call returns false only after the full wait. The 290
            // ms bound leaves room for timer granularity.
            Assert.False(Debugging.AwaitAttachment(TimeSpan.FromMilliseconds(300)));
            Assert.True(watch.ElapsedMilliseconds >= 290);
        }

        [Fact]
        public void J33_GetNestedMessages()
        {
            var error = new Exception("outer", new InvalidOperationException("middle", new ArgumentException("inner")));

            // Messages are joined from the outermost exception inward. A null exception gives an
            // empty string.
            Assert.Equal("outer | middle | inner", error.GetNestedMessages(" | "));
            Assert.Equal("", ((Exception)null).GetNestedMessages(","));
        }
    }
}
