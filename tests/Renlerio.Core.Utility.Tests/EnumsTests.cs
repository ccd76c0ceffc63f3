/*
 * These tests check how enum display attributes turn into sorted name/value lists for binding, how
 * display and full names fall back to the member name, and that the bindable name/value pair
 * raises change notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Renlerio.Core.Utility.Tests
{
    public class EnumsTests
    {
        /// <summary>
        /// Red and Yellow share order 2. Green has no attribute and so tests both the fallbacks and
        /// the includeAll switch.
        /// </summary>
        private enum Colour
        {
            [EnumDisplay("Red colour", 2), EnumFullName("Primary red")]
            Red = 1,
            [EnumDisplay("Blue colour", 1)]
            Blue = 2,
            Green = 3,
            [EnumDisplay("Amber", 2)]
            Yellow = 4,
        }

        [Fact]
        public void J9_EnumDisplayListsAreOrderedByDisplayOrderThenText()
        {
            // By default only members with a display attribute are listed, sorted by order and
            // then by text. Blue (1) comes first, then "Amber" before "Red colour" among the
            // order-2 entries.
            Assert.Equal(new[] { "Blue colour", "Amber", "Red colour" }, BindableEnumHelper.GetEnumValues<Colour>().Select(v => v.Text));
            // includeAll adds the unattributed Green, whose order of 3 puts it last.
            Assert.Equal(new[] { "Blue colour", "Amber", "Red colour", "Green" }, BindableEnumHelper.GetEnumValues<Colour>(includeAll: true).Select(v => v.Text));
            // A subset list limits the output to those members, and they are still sorted by order
            // rather than by list position. Underlying ints work as well.
            Assert.Equal(new[] { "Red colour", "Green" }, BindableEnumHelper.GetEnumValues<Colour>(true, new List<Enum> { Colour.Green, Colour.Red }).Select(v => v.Text));

            var all = BindableEnumHelper.GetEnumValues(typeof(Colour)).ToList();
            Assert.Equal(new Enum[] { Colour.Blue, Colour.Yellow, Colour.Red, Colour.Green }, all.Select(v => v.Value));
            Assert.Equal(new[] { 1, 2, 2, 3 }, all.Select(v => v.Order));

            Assert.Equal(new[] { "Red colour", "Green" }, BindableEnumHelper.GetEnumValues(typeof(Colour), new List<object> { Colour.Green, Colour.Red }).Select(v => v.Text));
            Assert.Equal(new[] { "Red colour", "Green" }, BindableEnumHelper.GetEnumValues(typeof(Colour), new List<object> { 3, 1 }).Select(v => v.Text));

            // Without an attribute, display and full names fall back to the enum member's name.
            Assert.Equal("Amber", BindableEnumHelper.GetEnumDisplayString(Colour.Yellow));
            Assert.Equal("Green", BindableEnumHelper.GetEnumDisplayString(Colour.Green));
            Assert.Equal("Blue colour", EnumDisplayAttribute.GetDisplayName(Colour.Blue));
            Assert.Equal("Green", EnumDisplayAttribute.GetDisplayName(Colour.Green));
            Assert.Equal("Primary red", EnumFullNameAttribute.GetFullName(Colour.Red));
            Assert.Equal("Blue", EnumFullNameAttribute.GetFullName(Colour.Blue));
        }

        [Fact]
        public void J10_BindableNameValuePairRaisesPropertyChanged()
        {
            var pair = new BindableNameValuePair();
            var changed = new List<string>();
            // Each property set raises PropertyChanged once with that property's name, in the
            // order the sets happen.
            pair.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            pair.Attribute = "colour";
            pair.Value = "red";

            Assert.Equal(new[] { "Attribute", "Value" }, changed);
            Assert.Equal("red", pair.Value);
        }
    }
}
