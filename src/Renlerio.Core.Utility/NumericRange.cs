/*
 * Holds an optional lower and upper bound, each a Constraint<T>, and uses them to test and clamp
 * values and to parse and print the "min:max" text form. The bounds are stored in the order given.
 * When both are set and the first is larger, the Min and Max getters swap them, so every check and
 * clamp sees them in ascending order.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Renlerio.Core.Utility
{
    /// <summary>
    /// A constraint on the values found in a given property or field
    /// </summary>
    /// <typeparam name="T">Type of constrained values</typeparam>
    [DebuggerDisplay("{diagDisplay}")]
    public sealed class NumericRange<T>
        where T : struct, IComparable<T>
    {
        private Constraint<T> _min;
        private Constraint<T> _max;

        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
        private NumericRange()
        {
            _min = new Constraint<T>(default(T?));
            _max = new Constraint<T>(default(T?));
        }

        public NumericRange(T? min, T? max)
        {
            _min = new Constraint<T>(min);
            _max = new Constraint<T>(max);
        }

        public NumericRange(string minConstraint, string maxConstraint)
        {
            _min = Constraint<T>.Parse(minConstraint);
            _max = Constraint<T>.Parse(maxConstraint);
        }

        public NumericRange<T> Copy()
        {
            return new NumericRange<T>
            {
                _min = _min.Copy(),
                _max = _max.Copy()
            };
        }

        public Constraint<T> GetMinConstraint()
        {
            if (_min.Value.HasValue && _max.Value.HasValue)
            {
                // With both bounds set, the smaller one is the minimum, so a range built as (10,
                // 2) reports Min 2 and Max 10.
                return _min.Value.Value.CompareTo(_max.Value.Value) < 0 ? _min : _max;
            }

            return _min;
        }

        public Constraint<T> GetMaxConstraint()
        {
            if (_min.Value.HasValue && _max.Value.HasValue)
            {
                return _min.Value.Value.CompareTo(_max.Value.Value) < 0 ? _max : _min;
            }

            return _max;
        }

        /// <summary>
        /// Newtonsoft.Json omits min or max when its value is null, so an unbounded side does not
        /// appear in the JSON.
        /// </summary>
        [JsonProperty("min", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public T? Min => GetMinConstraint().Value;

        [JsonProperty("max", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public T? Max => GetMaxConstraint().Value;

        [JsonIgnore]
        public bool HasPropertyLookup => _min.IsProperty || _max.IsProperty;

        [JsonIgnore]
        public bool IsModified => _min.IsModified || _max.IsModified;

        /// <summary>
        /// A missing bound never excludes a value. With Min 2 and Max 10, both 2 and 10 are
        /// included by default; ExcludeMin or ExcludeMax makes the matching end a strict
        /// comparison.
        /// </summary>
        public bool Includes(T value, RangeBoundsCheck boundsCheck = RangeBoundsCheck.Inclusive)
        {
            return !isLowerThanMin(value, boundsCheck) && !isHigherThanMax(value, boundsCheck);
        }

        /// <summary>
        /// Constrain a given value by the lower and upper bounds of this instance.
        /// </summary>
        /// <param name="value">The value to constrain</param>
        /// <returns>Return the contrained value</returns>
        public T Constrain(T value)
        {
            // Min.Value and Max.Value are read only after the check has confirmed HasValue, so an
            // unbounded side leaves the value unchanged. With Min 2 and Max 10, 0 gives 2 and 15
            // gives 10.
            return isLowerThanMin(value, RangeBoundsCheck.Inclusive) ? Min.Value :
                   isHigherThanMax(value, RangeBoundsCheck.Inclusive) ? Max.Value : value;
        }

        private bool isLowerThanMin(T value, RangeBoundsCheck boundsCheck)
        {
            return boundsCheck.HasFlag(RangeBoundsCheck.ExcludeMin)
                       ? Min.HasValue && (value.CompareTo(Min.Value) <= 0)
                       : Min.HasValue && (value.CompareTo(Min.Value) < 0);
        }

        private bool isHigherThanMax(T value, RangeBoundsCheck boundsCheck)
        {
            return boundsCheck.HasFlag(RangeBoundsCheck.ExcludeMax)
                       ? Max.HasValue && (value.CompareTo(Max.Value) >= 0)
                       : Max.HasValue && (value.CompareTo(Max.Value) > 0);
        }

        /// <summary>
        /// Splits at the first colon, so "1:5" gives min text "1" and max text "5". Blank text, or
        /// text without a colon, returns the shared Unconstrained instance rather than a new one.
        /// </summary>
        public static NumericRange<T> Parse(string range)
        {
            if (String.IsNullOrWhiteSpace(range)) return Unconstrained;

            range = range.Trim();
            int positionColon = range.IndexOf(':');
            if (-1 == positionColon) return Unconstrained;

            string minStr = range.Substring(0, positionColon);
            string maxStr = range.Substring(positionColon + 1);

            return new NumericRange<T>(minStr, maxStr);
        }

        public void Reset()
        {
            _min.Reset();
            _max.Reset();
        }

        public override string ToString()
        {
            return ToString(UnconstrainedRangeStringBehavior.Default);
        }

        public string? ToString(UnconstrainedRangeStringBehavior behavior)
        {
            // A range counts as unconstrained when neither bound reports IsConstrained; the
            // behavior then picks null, an empty string or the default "*:*".
            if (!GetMinConstraint().IsConstrained && !GetMaxConstraint().IsConstrained)
            {
                switch (behavior)
                {
                    case UnconstrainedRangeStringBehavior.Null:
                        return null;
                    case UnconstrainedRangeStringBehavior.Empty:
                        return String.Empty;
                    default:
                        return "*:*";
                }
            }

            return GetMinConstraint() + ":" + GetMaxConstraint();
        }

        /// <summary>
        /// Created once per T through the private constructor, with neither bound holding a value.
        /// </summary>
        public static NumericRange<T> Unconstrained { get; } = new NumericRange<T>();

        private string? diagDisplay => ToString(UnconstrainedRangeStringBehavior.Default);
    }
}
