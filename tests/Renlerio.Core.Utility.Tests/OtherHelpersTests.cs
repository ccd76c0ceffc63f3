/*
 * Checks a mix of small helpers: assembly file version lookup, identifier regexes, Guid parsing
 * and extraction, open generic type checks, and ordering tasks by completion. Each fact builds its
 * inputs inline and asserts exact outputs, so the facts share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading.Tasks;
using Renlerio.Core.Utility.Reflection;
using Renlerio.Core.Utility.RegexLib.Common;
using Xunit;

namespace Renlerio.Core.Utility.Tests
{
    public class OtherHelpersTests
    {
        [Fact]
        public void J38_GetFileVersion()
        {
            // The expected value is the test assembly's own file version, so this line depends on
            // the version set in the test project's build.
            Assert.Equal("2.3.4.5", typeof(OtherHelpersTests).Assembly.GetFileVersion());

            var dynamic = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("NoFileVersion") { Version = new Version(3, 1, 0, 0) }, AssemblyBuilderAccess.Run);
            Assert.Equal("3.1.0.0", dynamic.GetFileVersion());
        }

        [Fact]
        public void J39_RegIdentifierAndSqlIdentifier()
        {
            // Surrounding spaces are not part of the match. The name is read from the named group
            // "ID", and hyphens and underscores count as identifier characters.
            var match = Reg.Identifier.Match("  my-var_1 ");
            Assert.True(match.Success);
            Assert.Equal("my-var_1", match.Groups["ID"].Value);
            Assert.DoesNotMatch(Reg.Identifier, "two words");

            Assert.Matches(Reg.SqlIdentifier, "[dbo].[Table]");
            Assert.Matches(Reg.SqlIdentifier, "@param");
            // Up to four dot-separated parts are accepted. The next two asserts show that five
            // parts, or a leading digit, are rejected.
            Assert.Matches(Reg.SqlIdentifier, "db.schema.table.col");
            Assert.DoesNotMatch(Reg.SqlIdentifier, "a.b.c.d.e");
            Assert.DoesNotMatch(Reg.SqlIdentifier, "1abc");
        }

        [Fact]
        public void J40_GuidExt()
        {
            const string text = "0f8fad5b-d9cb-469f-a165-70867728950e";
            var guid = new Guid(text);

            Assert.Equal(guid, GuidExt.GetGuid(text, Guid.Empty));
            // The second argument is the fallback, returned both for text that does not parse and
            // for null.
            Assert.Equal(guid, GuidExt.GetGuid("bad", guid));
            Assert.Equal(guid, GuidExt.GetGuid(null, guid));
            Assert.True(GuidExt.TryParse("{" + text + "}", out var parsed));
            Assert.Equal(guid, parsed);
            Assert.False(GuidExt.TryParse("bad", out parsed));
            // A failed TryParse still sets the out value, to Guid.Empty.
            Assert.Equal(Guid.Empty, parsed);
            Assert.Equal(guid, GuidExt.ParseNullableSafe(text));
            Assert.Null(GuidExt.ParseNullableSafe("bad"));
            Assert.Equal(guid, GuidExt.ParseSafe(text));
            Assert.Equal(Guid.Empty, GuidExt.ParseSafe("bad"));
            Assert.True(Guid.Empty.IsEmpty());
            Assert.False(guid.IsEmpty());
            // ExtractGuid finds a Guid inside other text, whether it is wrapped in parentheses or
            // braces and even in upper case. It gives null when there is none.
            Assert.Equal(guid, $"id=({text}) done".ExtractGuid());
            Assert.Equal(guid, $"id={{{text.ToUpperInvariant()}}}".ExtractGuid());
            Assert.Null("no guid here".ExtractGuid());
        }

        private sealed class Names : List<string>
        {
        }

        [Fact]
        public void J41_IsInstanceOfGenericType()
        {
            Assert.True(typeof(List<>).IsInstanceOfGenericType(new List<int>()));
            // Names derives from the closed List<string>, so an instance of the subclass still
            // counts as an instance of the open List<>.
            Assert.True(typeof(List<>).IsInstanceOfGenericType(new Names()));
            Assert.False(typeof(Dictionary<,>).IsInstanceOfGenericType(new Names()));
            Assert.False(typeof(List<>).IsInstanceOfGenericType(null));
        }

        [Fact]
        public async Task J42_InterleavedGivesTasksInCompletionOrder()
        {
            var slow = new TaskCompletionSource<int>();
            var fast = new TaskCompletionSource<int>();
            var failing = new TaskCompletionSource<int>();
            // Interleaved is called before any source completes, and its tasks are filled in the
            // order the sources finish. Here fast finishes, then failing, then slow, so slot 0
            // gets 1, slot 1 carries the exception and slot 2 gets 3.
            var ordered = new[] { slow.Task, fast.Task, failing.Task }.Interleaved();

            fast.SetResult(1);
            failing.SetException(new InvalidOperationException("boom"));
            slow.SetResult(3);

            Assert.Equal(1, await ordered[0]);
            Assert.Equal("boom", (await Assert.ThrowsAsync<InvalidOperationException>(() => ordered[1])).Message);
            Assert.Equal(3, await ordered[2]);

            var done = new TaskCompletionSource();
            var cancelled = new TaskCompletionSource();
            var failed = new TaskCompletionSource();
            var plain = new Task[] { done.Task, cancelled.Task, failed.Task }.Interleaved();

            // Completion order here is cancelled, failed, done. The non-generic overload therefore
            // puts the cancelled task first, and it keeps its cancelled state rather than becoming
            // a fault.
            cancelled.SetCanceled();
            failed.SetException(new ArgumentException("bad"));
            done.SetResult();

            Assert.True(plain[0].IsCanceled);
            await Assert.ThrowsAsync<ArgumentException>(() => plain[1]);
            await plain[2];
            Assert.Equal(TaskStatus.RanToCompletion, plain[2].Status);
        }
    }
}
