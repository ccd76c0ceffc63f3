/*
 * Tests that pin down the exact text produced by JavascriptWriter and JsonWriter. JavascriptWriter
 * has static helpers that return array literals, `var` declarations and quoted strings, and an
 * instance writer that appends the same shapes to a caller's StringBuilder. JsonWriter gathers
 * properties and renders them as one object, writing values that JSON cannot hold as null. The
 * expected strings also fix the separators: ", " between plain array elements, "," between rows
 * and pairs, and a trailing "\r\n" after declarations only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Xunit;

namespace Renlerio.Core.Utility.Tests
{
    public class WritersTests
    {
        [Fact]
        public void J13_JavascriptWriterWritesArraysAssignmentsAndQuotedText()
        {
            // The embedded quote in "b\"c" is written with a backslash escape, and the elements
            // are joined by a comma and a space.
            Assert.Equal("var names=[\"a\", \"b\\\"c\"];\r\n", JavascriptWriter.GetArrayDeclaration("names", new[] { "a", "b\"c" }));
            Assert.Equal("[]", JavascriptWriter.GetArray(new string[0]));
            Assert.Equal("[1, x]", JavascriptWriter.GetArrayRaw(new[] { "1", "x" }));
            // Each pair becomes a two-element inner array with no space after its comma, and a
            // null Second is written as bare `null` rather than a quoted string.
            Assert.Equal("[[\"x\",\"1\"],[\"y\",null]]", JavascriptWriter.GetMultiDimensionalArray(new[] { new Pair<string>("x", "1"), new Pair<string>("y", null) }));
            Assert.Equal("[]", JavascriptWriter.GetMultiDimensionalArray(new Pair<string>[0]));
            // The rows of a jagged list can differ in length; each inner array is written as it
            // stands.
            Assert.Equal("[[\"site0\", \"Demo\"], [\"site1\"]]", JavascriptWriter.GetComplexArray(new List<string[]> { new[] { "site0", "Demo" }, new[] { "site1" } }));
            // Each escape is traced here: the newline becomes \n, the tab \t, the backslash is
            // doubled and the carriage return becomes \r.
            Assert.Equal("\"line\\nbreak\\t\\\\\\r\"", JavascriptWriter.GetQuotedText("line\nbreak\t\\\r"));
            Assert.Equal("null", JavascriptWriter.GetQuotedText(null));

            var sb = new StringBuilder();
            using (var writer = new JavascriptWriter(sb))
            {
                writer.WriteRawArrayDeclaration("nums", new[] { "1", "2" });
                writer.WriteComplexArrayDeclaration("opts", new List<string[]> { new[] { "a" } });
                writer.WriteVariableAssignment("x", "5", false);
                writer.WriteVariableAssignment("s", "h\"i", true);
                writer.WriteVariableAssignment("n", null, true);
                writer.WriteQuotedText(null);
            }
            // Array declarations end with "\r\n" but variable assignments do not, so "var x=5;"
            // runs straight into the next statement. Passing quoted=false writes "5" raw, and a
            // null value stays an unquoted `null` even when quoted=true.
            Assert.Equal("var nums=[1, 2];\r\nvar opts=[[\"a\"]];\r\nvar x=5;var s=\"h\\\"i\";var n=null;null", sb.ToString());

            Assert.Throws<ArgumentNullException>(() => JavascriptWriter.GetArrayDeclaration(null, new string[0]));
            Assert.Throws<ArgumentNullException>(() => JavascriptWriter.GetArrayDeclaration("v", null));
            // The cast selects the string[,] overload, as opposed to the Pair<string>[] one.
            Assert.Throws<ArgumentNullException>(() => JavascriptWriter.GetMultiDimensionalArray((string[,])null));
            Assert.Throws<ArgumentNullException>(() => new JavascriptWriter(null));
        }

        [Fact]
        public void J13_JavascriptWriterMultiDimensionalArrayWritesWholeRows()
        {
            var grid = new string[,] { { "a", "b", "c" }, { "d", "e", "f" } };

            // A rectangular grid is written row by row; the rows are joined by "," and the cells
            // inside a row by ", ".
            Assert.Equal("[[\"a\", \"b\", \"c\"],[\"d\", \"e\", \"f\"]]", JavascriptWriter.GetMultiDimensionalArray(grid));
            Assert.Equal("var grid=[[\"a\", \"b\", \"c\"],[\"d\", \"e\", \"f\"]];\r\n", JavascriptWriter.GetMultiDimensionalArrayDeclaration("grid", grid));
        }

        [Fact]
        public void J14_JsonWriterWritesOneObject()
        {
            var writer = new JsonWriter();
            writer.WriteProperty("ok", true);
            writer.WriteProperty("count", 3);
            writer.WriteProperty("ratio", 0.5);
            writer.WriteProperty("grade", 'A');
            // Positive infinity has no JSON form and comes out as null; the '\0' char on the next
            // line also becomes null instead of a one-character string.
            writer.WriteProperty("infinite", double.PositiveInfinity);
            writer.WriteProperty("none", '\0');
            writer.WriteProperty("text", "say \"hi\"\n");
            writer.WriteProperty("missing", (string)null);

            Assert.Equal("{\"ok\":true,\"count\":3,\"ratio\":0.5,\"grade\":\"A\",\"infinite\":null,\"none\":null,\"text\":\"say \\\"hi\\\"\\n\",\"missing\":null}", writer.ToString());
            // Calling ToString twice gives the same text, so rendering does not close or change
            // the writer.
            Assert.Equal(writer.ToString(), writer.ToString());
            // An empty property name is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => new JsonWriter().WriteProperty("", 1));

            // Under de-DE the decimal separator is a comma, so the expected "0.5" shows that
            // numbers are formatted without the current culture. The finally block restores the
            // culture so later tests on this thread are unaffected.
            var previous = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            try
            {
                var german = new JsonWriter();
                german.WriteProperty("ratio", 0.5);
                Assert.Equal("{\"ratio\":0.5}", german.ToString());
            }
            finally
            {
                CultureInfo.CurrentCulture = previous;
            }
        }
    }
}
