/*
 * Tests Optional mapping and reduction, the When filter, and a comparer built from an ordered list
 * of per-member comparisons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Renlerio.Core.Utility.Tests
{
    public class SmallTypesTests
    {
        [Fact]
        public void J20_OptionalMapWhenAndReduce()
        {
            Optional<int> some = 5;
            // Both a plain int and None.Value convert implicitly to Optional<int>, and None.Value
            // gives an empty optional.
            Optional<int> none = None.Value;

            Assert.Equal("10", some.Map(x => (x * 2).ToString()).Reduce("none"));
            Assert.Equal("none", none.Map(x => x.ToString()).Reduce("none"));
            // When keeps the value only if the predicate holds. Reduce then returns that value, or
            // the fallback if it was dropped.
            Assert.Equal(7, 7.When(x => x > 5).Reduce(0));
            Assert.Equal(0, 3.When(x => x > 5).Reduce(0));
            Assert.Equal(-1, 3.When(x => x > 5).Reduce(() => -1));
            // The fallback factory is only invoked when the optional is empty, so the throwing
            // lambda never runs here.
            Assert.Equal(3, 3.When(x => x < 5).Reduce(() => throw new InvalidOperationException()));
        }

        private sealed class Person
        {
            public Person(string name, int age)
            {
                Name = name;
                Age = age;
            }

            public string Name { get; }
            public int Age { get; }
        }

        private sealed class PersonComparer : MemberwiseComparerBase<Person>
        {
            /// <summary>
            /// Members are compared in the order they are yielded: Name first, then Age only to
            /// break ties in Name.
            /// </summary>
            protected override IEnumerable<Func<Person, Person, int>> GetMemberComparers()
            {
                yield return (x, y) => string.CompareOrdinal(x.Name, y.Name);
                yield return (x, y) => x.Age.CompareTo(y.Age);
            }
        }

        [Fact]
        public void J21_MemberwiseComparerSortsByMembersInTurnNullsFirst()
        {
            var people = new List<Person> { new Person("Bo", 40), null, new Person("Al", 30), new Person("Bo", 20) };

            people.Sort(new PersonComparer());

            // Null sorts before any Person, and a non-null value compared with null gives 1.
            Assert.Null(people[0]);
            Assert.Equal(new[] { ("Al", 30), ("Bo", 20), ("Bo", 40) }, people.Skip(1).Select(p => (p.Name, p.Age)));
            Assert.Equal(0, new PersonComparer().Compare(people[1], people[1]));
            Assert.Equal(0, new PersonComparer().Compare(new Person("Al", 1), new Person("Al", 1)));
            Assert.Equal(1, new PersonComparer().Compare(people[1], null));
        }
    }
}
