/*
 * These tests check numeric conversion and formatting helpers with hand-checked values: base-36
 * text, splitting a decimal into whole and fractional parts, recognising date/time format strings,
 * converting between doubles and fraction text, reading percent text, and a min/max range type.
 * The range tests cover parsing with open bounds and property references, the bound checks,
 * clamping, tracking of changes and JSON output.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xunit;

namespace Renlerio.Core.Utility.Tests
{
    public class NumbersTests
    {
        [Fact]
        public void J15_MathUtilBase36AndDecompose()
        {
            Assert.Equal("0", MathUtil.ToBase36(0));
            // Digits run 0–9 and then A–Z, so 35 is "Z" and 36 is "10". A width argument pads with
            // zeros.
            Assert.Equal("Z", MathUtil.ToBase36(35));
            Assert.Equal("10", MathUtil.ToBase36(36));
            Assert.Equal("00ZZ", MathUtil.ToBase36(1295, 4));
            // 1296 is 36², which needs three digits and cannot fit a width of 2.
            Assert.Throws<ArgumentException>(() => MathUtil.ToBase36(1296, 2));
            // "ZZ" is 35·36 + 35 = 1295. Leading zeros are ignored when reading.
            Assert.Equal(1295, MathUtil.FromBase36("ZZ"));
            Assert.Equal(36, MathUtil.FromBase36("0010"));
            // The result is the whole part, the fractional part and a flag. For -2 the flag is
            // true and the whole part keeps its sign.
            Assert.Equal((3m, 0.25m, false), 3.25m.Decompose());
            Assert.Equal((-2m, 0m, true), (-2m).Decompose());
        }

        [Fact]
        public void J16_NumberFormatterDateAndTimeFormats()
        {
            var formats = NumberFormatter.GetDateTimeFormats().ToList();
            Assert.Equal(11, formats.Count);
            Assert.Contains("yyyy-MM-dd", formats);

            // Named formats and custom patterns are both recognised, and the two out values say
            // which of date and time the format covers. Numeric patterns, text wrapped in braces
            // and null are all rejected.
            Assert.True(NumberFormatter.IsDateTimeFormat("DateOnly", out var isDate, out var isTime));
            Assert.Equal((true, false), (isDate, isTime));
            Assert.True(NumberFormatter.IsDateTimeFormat("hh:mm:ss", out isDate, out isTime));
            Assert.Equal((false, true), (isDate, isTime));
            Assert.True(NumberFormatter.IsDateTimeFormat("dd/MM HH:mm", out isDate, out isTime));
            Assert.Equal((true, true), (isDate, isTime));
            Assert.True(NumberFormatter.IsDateTimeFormat("MMM yyyy"));
            Assert.False(NumberFormatter.IsDateTimeFormat("#,##0.00"));
            Assert.False(NumberFormatter.IsDateTimeFormat("{dd-MM}"));
            Assert.False(NumberFormatter.IsDateTimeFormat(null));
        }

        [Fact]
        public void J17_FormatFractionByPrecisionAndDenominator()
        {
            // 355 = 3·113 + 16, so the improper form 355/113 shows in mixed form as 3 16/113.
            Assert.Equal("3 16/113", NumberFormatter.FormatFraction(3.14159, FractionFormatMode.GivenPrecision, 3, ImproperFractionNotation.Mixed, true));
            Assert.Equal("355/113", NumberFormatter.FormatFraction(3.14159, FractionFormatMode.GivenPrecision, 3, ImproperFractionNotation.Improper, true));
            // GivenDenominator gives 2.5 = 10/4. Reducing turns this into 5/2, or 2 1/2 in mixed
            // form, while without reducing it is 2 2/4.
            Assert.Equal("2 2/4", NumberFormatter.FormatFraction(2.5, FractionFormatMode.GivenDenominator, 4, ImproperFractionNotation.Mixed, false));
            Assert.Equal("2 1/2", NumberFormatter.FormatFraction(2.5, FractionFormatMode.GivenDenominator, 4, ImproperFractionNotation.Mixed, true));
            Assert.Equal("10/4", NumberFormatter.FormatFraction(2.5, FractionFormatMode.GivenDenominator, 4, ImproperFractionNotation.Improper, false));
            Assert.Equal("5/2", NumberFormatter.FormatFraction(2.5, FractionFormatMode.GivenDenominator, 4, ImproperFractionNotation.Improper, true));
            // The sign goes on the whole part, so -1.75 becomes -1 3/4.
            Assert.Equal("-1 3/4", NumberFormatter.FormatFraction(-1.75, FractionFormatMode.GivenDenominator, 4, ImproperFractionNotation.Mixed, true));
            // 0.01 in eighths rounds to 0/8, which prints as "0".
            Assert.Equal("0", NumberFormatter.FormatFraction(0.01, FractionFormatMode.GivenDenominator, 8, ImproperFractionNotation.Improper, true));
            // A precision of 9 and an undefined mode value both throw ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => NumberFormatter.FormatFraction(0.5, FractionFormatMode.GivenPrecision, 9, ImproperFractionNotation.Mixed, true));
            Assert.Throws<ArgumentOutOfRangeException>(() => NumberFormatter.FormatFraction(0.5, (FractionFormatMode)7, 2, ImproperFractionNotation.Mixed, true));
        }

        /// <summary>
        /// xUnit only enforces Timeout on async tests. Running the work through Task.Run means a
        /// search that never ends fails after 10 seconds instead of hanging the run.
        /// </summary>
        [Fact(Timeout = 10000)]
        public async Task J17_FormatFractionEndsOnExactExpansions()
        {
            var fractions = await Task.Run(() => new[] { 0.5, 0.75, 2.0 }
                .Select(x => NumberFormatter.FormatFraction(x, FractionFormatMode.GivenPrecision, 2, ImproperFractionNotation.Mixed, true)).ToArray());

            Assert.Equal(new[] { "1/2", "3/4", "2" }, fractions);
        }

        [Fact]
        public void J17_UnformatFraction()
        {
            // Whole numbers, mixed and simple fractions parse, and a leading minus applies to the
            // whole value. Division by zero, unparsable text and null all give 0.
            Assert.Equal(3.0, NumberFormatter.UnformatFraction("3"));
            Assert.Equal(1.5, NumberFormatter.UnformatFraction("1 1/2"));
            Assert.Equal(0.75, NumberFormatter.UnformatFraction("3/4"));
            Assert.Equal(-2.25, NumberFormatter.UnformatFraction("-2 1/4"));
            Assert.Equal(0.0, NumberFormatter.UnformatFraction("1/0"));
            Assert.Equal(0.0, NumberFormatter.UnformatFraction("one half"));
            Assert.Equal(0.0, NumberFormatter.UnformatFraction(null));
        }

        [Fact]
        public void J18_PercentFormatHelperTryGetPercentValue()
        {
            // A "%" sign, with or without a space, divides by 100. With the flag set, a bare "5"
            // also becomes 0.05 while ".09" stays 0.09. Without the flag, a bare 5 stays 5.
            Assert.True(PercentFormatHelper.TryGetPercentValue("5%", false, out var value));
            Assert.Equal(0.05m, value);
            Assert.True(PercentFormatHelper.TryGetPercentValue("-12.5 %", false, out value));
            Assert.Equal(-0.125m, value);
            Assert.True(PercentFormatHelper.TryGetPercentValue("5", true, out value));
            Assert.Equal(0.05m, value);
            Assert.True(PercentFormatHelper.TryGetPercentValue(".09", true, out value));
            Assert.Equal(0.09m, value);
            Assert.True(PercentFormatHelper.TryGetPercentValue("5", false, out value));
            Assert.Equal(5m, value);
            // A failed parse passes out 0.
            Assert.False(PercentFormatHelper.TryGetPercentValue("no number", true, out value));
            Assert.Equal(0m, value);
        }

        [Fact]
        public void J19_NumericRangeParsesChecksAndConstrains()
        {
            // Whitespace around "min:max" is trimmed. Both bounds are included unless a
            // RangeBoundsCheck value excludes one or both.
            var range = NumericRange<int>.Parse(" 1:10 ");
            Assert.Equal((1, 10), (range.Min, range.Max));
            Assert.True(range.Includes(1));
            Assert.False(range.Includes(1, RangeBoundsCheck.ExcludeMin));
            Assert.True(range.Includes(10, RangeBoundsCheck.ExcludeMin));
            Assert.False(range.Includes(10, RangeBoundsCheck.ExcludeMax));
            Assert.False(range.Includes(1, RangeBoundsCheck.Exclusive));
            Assert.True(range.Includes(5, RangeBoundsCheck.Exclusive));
            Assert.False(range.Includes(11));
            // Constrain clamps to the nearest bound.
            Assert.Equal(1, range.Constrain(-3));
            Assert.Equal(10, range.Constrain(20));
            Assert.Equal(5, range.Constrain(5));
            Assert.Equal("1:10", range.ToString());
            // Bounds given in reverse order are swapped, so both inputs print as "1:10".
            Assert.Equal("1:10", NumericRange<int>.Parse("10:1").ToString());
            var shorts = new NumericRange<short>((short)1, (short)5);
            Assert.Equal(((short)1, (short)5), (shorts.Min, shorts.Max));

            // "*" leaves a bound open, which reads as null and does not limit Includes.
            var open = NumericRange<int>.Parse("*:5");
            Assert.Null(open.Min);
            Assert.True(open.Includes(-100));
            Assert.Equal("*:5", open.ToString());

            // A bracketed "[Category.Property]" bound is a property lookup. An empty category
            // marks a relative property, and plain text that is not a number leaves the bound
            // unconstrained.
            var lookup = NumericRange<double>.Parse("[Cat.Prop]:2.5");
            Assert.True(lookup.HasPropertyLookup);
            Assert.Equal("[Cat.Prop]:2.5", lookup.ToString());
            Assert.Equal(("Cat", "Prop"), (lookup.GetMinConstraint().CategoryId, lookup.GetMinConstraint().PropertyId));
            Assert.True(Constraint<int>.Parse("[.Prop]").IsRelativeProperty);
            Assert.False(Constraint<int>.Parse("abc").IsConstrained);

            // Text without a colon returns the shared Unconstrained instance. How it prints
            // depends on the behaviour passed to ToString.
            var unconstrained = NumericRange<int>.Parse("no colon");
            Assert.Same(NumericRange<int>.Unconstrained, unconstrained);
            Assert.Equal("*:*", unconstrained.ToString());
            Assert.Null(unconstrained.ToString(UnconstrainedRangeStringBehavior.Null));
            Assert.Equal("", unconstrained.ToString(UnconstrainedRangeStringBehavior.Empty));
        }

        [Fact]
        public void J19_NumericRangeCopyResetModifiedAndJson()
        {
            var range = new NumericRange<int>(1, 10);
            Assert.False(range.IsModified);
            // Setting a bound to the value it already has does not count as a change; only a
            // different value sets IsModified.
            range.GetMinConstraint().Value = 1;
            Assert.False(range.IsModified);
            range.GetMinConstraint().Value = 2;
            Assert.True(range.IsModified);

            // The copy takes the current values as its own starting point, so it begins unmodified
            // with 2:10.
            var copy = range.Copy();
            Assert.False(copy.IsModified);
            Assert.Equal("2:10", copy.ToString());

            // Reset only clears the modified state and keeps the current values. That is why the
            // JSON below still has min 2.
            range.Reset();
            Assert.False(range.IsModified);

            Assert.Equal("{\"min\":2,\"max\":10}", JsonConvert.SerializeObject(range));
            // An open bound is left out of the JSON instead of being written as null.
            Assert.Equal("{\"max\":5}", JsonConvert.SerializeObject(NumericRange<int>.Parse("*:5")));
        }
    }
}
