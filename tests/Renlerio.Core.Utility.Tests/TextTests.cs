/*
 * Covers the StringExt text helpers: case-insensitive compare and search, trimming and extraction,
 * splitting and nested group parsing, Base64 and escape decoding, enum text mapping, secure
 * strings, and masking of key-value strings. One fact runs a separate console program inside a
 * detached tmux session. It drives the program with keystrokes through the tmux and waitForScreen
 * helpers at the end of the class, which send input and poll the visible screen. That fact
 * therefore needs tmux on the path and Example.dll beside the test binaries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;
using Xunit;

namespace Renlerio.Core.Utility.Tests
{
    public class TextTests
    {
        [Fact]
        public void J1_CaseInsensitiveCompareSearchAndReplace()
        {
            // These helpers ignore case by default, and an explicit StringComparison overrides
            // that, as the ordinal checks below show.
            Assert.True(StringExt.AreEqual("Hello", "HELLO"));
            Assert.True("abc".IsEqualTo("ABC"));
            Assert.True("two".IsEqualToAny(new[] { "One", "TWO" }));
            Assert.False("six".IsEqualToAny(new[] { "One", "TWO" }));
            Assert.True(StringExt.StartsWith("Hello World", "hello"));
            // The third argument is the start index: "World" begins at index 6 of "Hello World".
            Assert.True(StringExt.StartsWith("Hello World", "WORLD", 6));
            Assert.False(StringExt.StartsWith("Hello World", "WORLDS", 6));
            Assert.False(StringExt.StartsWith("Hello", ""));
            Assert.True(StringExt.EndsWith("report.TXT", ".txt"));
            Assert.True("report.TXT".EndsWithAny(new[] { ".doc", ".txt" }));
            Assert.False("report.TXT".EndsWithAny(new string[0]));
            Assert.Equal(6, StringExt.IndexOf("Hello World", "world"));
            Assert.True(StringExt.Contains("Hello World", "LO W"));
            Assert.False(StringExt.Contains("Hello World", "LO W", StringComparison.Ordinal));
            // A null source gives false rather than throwing.
            Assert.False(StringExt.Contains(null, "x"));
            Assert.True("Hello".Contains("ELL", true));
            Assert.False("Hello".Contains("ELL", false));
            Assert.True(StringExt.IsInText("Hello World", "O w"));
            Assert.Equal("a-b-c", StringExt.Replace("aXbxc", "x", "-"));
            // With an ordinal comparison only the lower-case x is replaced, so the "X" stays.
            Assert.Equal("aXb-c", StringExt.Replace("aXbxc", "x", "-", StringComparison.Ordinal));
            // An empty search string leaves the input unchanged.
            Assert.Equal("abc", StringExt.Replace("abc", "", "-"));

            var count = 0;
            // Each "?" is replaced by the callback's result. The callback runs once per occurrence
            // in order, so count yields "1" and then "2".
            Assert.Equal("1 and 2", "? and ?".Replace<string>("?", step => (++count).ToString() + step, ""));
        }

        [Fact]
        public void J2_ShapingText()
        {
            // Every run of whitespace, tabs and newlines included, becomes one space, and leading
            // and trailing whitespace is removed.
            Assert.Equal("a b c", "  a   b \t\n c  ".TrimRepeatedWhitespace());
            // The start marker is matched without case, and the text between it and the end marker
            // is returned. The default is returned when the start marker is missing.
            Assert.Equal("BOB", "Name=[BOB] rest".Extract("name=[", "]", "none"));
            // When the end marker is absent, the result runs to the end of the input.
            Assert.Equal("value", "key: value".Extract("KEY: ", "]", "?"));
            Assert.Equal("none", "abc".Extract("x", "]", "none"));
            Assert.Equal("none", ((string)null).Extract("x", "]", "none"));
            Assert.Equal("He", "Hello".Left(2));
            // Asking for more characters than exist returns the whole string.
            Assert.Equal("Hi", "Hi".Left(5));
            Assert.Equal("llo", "Hello".Right(3));
            // A single & is removed, and a doubled && becomes one literal &.
            Assert.Equal("File & Save", "&File && &Save".RemoveAccelerators());
            Assert.Equal("abc", "a-b_c".RemoveChars('-', '_'));
            Assert.Equal("ababab", "ab".Repeat(3));
            Assert.Equal("ab", "ab".Repeat(0));
            // Any trailing mix of / and \ is stripped.
            Assert.Equal("path/to", "path/to/\\/".TrimSlash());
            // The suffix counts toward the length, so 4 leaves 2 characters plus "..".
            Assert.Equal("ab..", "abcdef".TruncateTo(4, ".."));
            // When the length is too small to hold the suffix, the text is cut without it.
            Assert.Equal("a", "abcdef".TruncateTo(1, ".."));
            Assert.Equal("abc", "abc".TruncateTo(5, ".."));
            Assert.Throws<ArgumentNullException>(() => "abc".TruncateTo(2, null));
            Assert.Throws<ArgumentOutOfRangeException>(() => "abc".TruncateTo(-1));
            Assert.Equal("key", "key=value".BeforeChar('='));
            // With no separator present the result is empty, not the whole input.
            Assert.Equal("", "value".BeforeChar('='));
            Assert.Equal("rest", "prefix-rest".AfterPrefix("prefix-"));
            Assert.Equal("", "other".AfterPrefix("prefix-"));
            Assert.Equal(42, "42".SafeParseInt(-1));
            Assert.Equal(-1, "4x".SafeParseInt(-1));
        }

        [Fact]
        public void J3_SplittingText()
        {
            Assert.Equal(new[] { "abc", "def", "g" }, "abcdefg".Split(3));
            Assert.Equal(new[] { "ab" }, "ab".Split(3));
            Assert.Throws<ArgumentOutOfRangeException>(() => "ab".Split(0));
            // A split is made before each marker, and the marker stays at the start of its piece.
            Assert.Equal(new[] { "-a 1", "-b 2" }, "-a 1-b 2".SplitFor("-"));
            Assert.Throws<ArgumentException>(() => "ab".SplitFor("").ToList());

            var nested = "x(a(b)c)y".SplitGroups('(', ')');
            // Groups are yielded as they close, so the inner "b" at depth 1 comes before the outer
            // "a(b)c" at depth 0. Text outside groups is left out by default.
            Assert.Equal(new[] { ("b", 1), ("a(b)c", 0) }, nested.Select(m => (m.Text, m.Depth)));
            var nestedAll = "x(a(b)c)y".SplitGroups('(', ')', StringExt.StringSplitGroupOptions.IncludeNonMatches);
            // With IncludeNonMatches the text around brackets is yielded too, marked IsMatch
            // false, in the order the parser passes it.
            Assert.Equal(new[] { ("x", false), ("a", false), ("b", true), ("a(b)c", true), ("y", false) }, nestedAll.Select(m => (m.Text, m.IsMatch)));
            // A closing bracket with no opener before it is ignored.
            Assert.Equal(new[] { "c" }, "a)b(c)".SplitGroups('(', ')').Select(m => m.Text));

            var quoted = "say 'hi' and 'bye'".SplitGroups('\'', '\'');
            // When both delimiters are the same character, each pair of quotes bounds one group.
            Assert.Equal(new[] { "hi", "bye" }, quoted.Select(m => m.Text));

            var all = "a[b]c[]d".SplitGroups('[', ']', StringExt.StringSplitGroupOptions.IncludeNonMatches);
            // An empty group still yields a match, with empty text.
            Assert.Equal(new[] { ("a", false), ("b", true), ("c", false), ("", true), ("d", false) }, all.Select(m => (m.Text, m.IsMatch)));

            var nonEmpty = "a[b]c[]d".SplitGroups('[', ']', StringExt.StringSplitGroupOptions.IncludeNonMatches | StringExt.StringSplitGroupOptions.RemoveEmptyEntries);
            // RemoveEmptyEntries drops the empty match produced by "[]".
            Assert.Equal(new[] { "a", "b", "c", "d" }, nonEmpty.Select(m => m.Text));

            // Both CRLF and LF count as line breaks, and null input gives no lines.
            Assert.Equal(new[] { "one", "two", "three" }, "one\r\ntwo\nthree".EnumLines());
            Assert.Empty(((string)null).EnumLines());

            var sb = new StringBuilder("<");
            sb.AppendRange(new[] { "a", "b" });
            Assert.Equal("<ab", sb.ToString());
        }

        [Fact]
        public void J4_Encodings()
        {
            Assert.Equal("aGVsbG8=", StringExt.Base64Encode("hello"));
            Assert.Equal("hello", StringExt.Base64Decode("aGVsbG8="));
            Assert.Equal("6QA=", StringExt.Base64Encode("é", Encoding.Unicode));
            Assert.Equal("é", StringExt.Base64Decode("6QA=", Encoding.Unicode));
            // The two numbers select 5 characters starting at index 6, so only "world" is encoded.
            Assert.Equal("d29ybGQ=", StringExt.Base64Encode("hello world", 6, 5));
            Assert.Equal("6QA=", StringExt.Base64Encode("xé", Encoding.Unicode, 1, 1));
            // A range that runs past the end gives back the input text unchanged.
            Assert.Equal("abc", StringExt.Base64Encode("abc", 2, 5));
            // Text that is not valid Base64 is returned as given instead of throwing.
            Assert.Equal("not base64!", StringExt.Base64Decode("not base64!"));
            Assert.True("aGVsbG8=".IsBase64());
            Assert.False("abc".IsBase64());
            Assert.Equal("Aé", "\\u0041\\u00e9".FromUnicodeEncodedString());
        }

        [Fact]
        public void J5_EnumValuesFromAndToXmlEnumText()
        {
            Assert.Equal(MpcProductSku.QuickQuote, "QuickQuote".ToEnumValue<MpcProductSku>());
            // The spaced text form is accepted too, regardless of case.
            Assert.Equal(MpcProductSku.QuickQuote, "quick QUOTE".ToEnumValue(MpcProductSku.Unregistered));
            Assert.Equal(MpcProductSku.Professional, "professional".ToEnumValue(MpcProductSku.Unregistered, ignoreCase: true));
            Assert.Equal(MpcProductSku.Standard, " ".ToEnumValue(MpcProductSku.Standard));
            // Blank or unknown text gives the supplied default.
            Assert.Equal(MpcProductSku.Standard, "Gold".ToEnumValue(MpcProductSku.Standard));
            Assert.Equal("Quick Quote", MpcProductSku.QuickQuote.ToStringValue());
            Assert.Equal("Standard", MpcProductSku.Standard.ToStringValue());
        }

        [Fact]
        public void J6_SecureStringsRoundTrip()
        {
            var secure = "p@ss word".ConvertToSecureString();

            // The converted SecureString is made read-only, and its length matches the source
            // text.
            Assert.True(secure.IsReadOnly());
            Assert.Equal(9, secure.Length);
            Assert.Equal("p@ss word", secure.ConvertToUnsecureString());
            Assert.Throws<ArgumentNullException>(() => ((string)null).ConvertToSecureString());
            Assert.Throws<ArgumentNullException>(() => ((SecureString)null).ConvertToUnsecureString());
        }

        [Fact]
        public void J7_ReadSecureStringInATerminalEchoesTheMaskAndReturnsTheEditedText()
        {
            var session = "renlerio-j7-" + Environment.ProcessId;
            var example = Path.Combine(AppContext.BaseDirectory, "Example.dll");
            // The program runs detached in a fixed 120 by 10 window. The trailing sleep keeps the
            // pane open after the program exits, so its last screen can still be captured.
            tmux("new-session", "-d", "-s", session, "-x", "120", "-y", "10", $"dotnet '{example}'; sleep 30");
            try
            {
                Assert.Contains("Password:", waitForScreen(session, "Password:"));

                tmux("send-keys", "-t", session, "-l", "secret");
                // After "secret" is typed, Backspace removes the t and Left moves the cursor
                // before the final e. The Z is therefore inserted to give "secrZe".
                tmux("send-keys", "-t", session, "BSpace", "Left");
                tmux("send-keys", "-t", session, "-l", "Z");
                // The screen should only ever show asterisks: six once the Z is in, never seven
                // and never any typed letters.
                var typing = waitForScreen(session, "Password: ******");
                Assert.DoesNotContain("sec", typing);
                Assert.DoesNotContain("*******", typing);
                var cursor = "";
                // The cursor column is polled for up to 50 tries of 100 ms, because the redraw
                // after the keys is not immediate.
                for (var tries = 0; tries < 50 && cursor != "15"; tries++)
                {
                    Thread.Sleep(100);
                    cursor = tmux("display-message", "-p", "-t", session, "#{cursor_x}").Trim();
                }
                Assert.Equal("15", cursor); // after "Password: secrZ": Z went in before the last character

                tmux("send-keys", "-t", session, "Enter");
                var screen = waitForScreen(session, "Connection string:");
                // The program reports six characters, matching the edited text. The typed value is
                // never echoed, and the password inside the connection string is masked.
                Assert.Contains("You typed 6 characters.", screen);
                Assert.DoesNotContain("secrZe", screen);
                Assert.Contains("Connection string: Server=localhost;User Id=app;Password=******;", screen);
            }
            finally
            {
                tmux("kill-session", "-t", session);
            }
        }

        [Fact]
        public void J8_MaskKeyValueStringHidesTheValuesOfTheGivenKeys()
        {
            // Each listed key's value is replaced by six asterisks whatever its length, so "abc"
            // also becomes "******".
            Assert.Equal("User=bob;Password=******;Token=******",
                StringExt.MaskKeyValueString("User=bob;Password=secret;Token=abc", new[] { "Password", "Token" }));
            // A custom mask replaces the value, and pairs separated by spaces are handled as well
            // as those separated by semicolons.
            Assert.Equal("Password=# Other=x", StringExt.MaskKeyValueString("Password=p1 Other=x", new List<string> { "Password" }, "#"));
        }

        private static string tmux(params string[] args)
        {
            // ArgumentList passes each argument as is, so the shell command containing spaces and
            // quotes reaches tmux as one argument.
            var start = new ProcessStartInfo("tmux") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var arg in args)
                start.ArgumentList.Add(arg);

            using (var process = Process.Start(start))
            {
                // Output is read to the end before WaitForExit, so a full output pipe cannot block
                // the child while this waits.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        private static string waitForScreen(string session, string expected)
        {
            var screen = "";
            // Polls every 100 ms for up to 300 tries, about 30 seconds. It returns the last
            // capture even if the text never appeared, so the caller's assert shows what was on
            // screen.
            for (var tries = 0; tries < 300 && !screen.Contains(expected); tries++)
            {
                Thread.Sleep(100);
                screen = tmux("capture-pane", "-p", "-t", session);
            }
            return screen;
        }
    }
}
