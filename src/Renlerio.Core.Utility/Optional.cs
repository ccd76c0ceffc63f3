/*
 * Represents a value that may be absent: Some<T> wraps a value and None<T> marks its absence.
 * Implicit conversions let a T or None.Value stand wherever an Optional<T> is expected. The
 * extensions map, filter and unwrap by testing for Some<T> and treating anything else as absent.
 */
using System;
using System.Diagnostics;

namespace Renlerio.Core.Utility
{
    [DebuggerDisplay("{ToString()}")]
    public abstract class Optional<T>
    {
        /// <summary>
        /// Wrapping always produces Some, even for null, so a null value is not turned into None.
        /// </summary>
        public static implicit operator Optional<T>(T value) => new Some<T>(value);
        public static implicit operator Optional<T>(None _) => new None<T>();
    }

    public class None<T> : Optional<T>
    {
        public override string ToString() => $"None<{typeof(T).Name}>";
    }

    public class None
    {
        public static None Value { get; } = new None();

        private None() {}

        public override string ToString() => "None";
    }

    public class Some<T> : Optional<T>
    {
        internal readonly T _value;

        public Some(T value)
        {
            _value = value;
        }

        public static implicit operator T(Some<T> other) => other._value;

        public override string ToString() => $"Some<{typeof(T).Name}>({_value?.ToString() ?? "null"})";
    }

    public static class OptionalExtensions
    {
        public static Optional<TResult> Map<T, TResult>(this Optional<T> optional, Func<T, TResult> map) =>
            optional is Some<T> some
            ? (Optional<TResult>)map(some)
            : (Optional<TResult>)None.Value;

        public static Optional<T> When<T>(this T value, Func<T, bool> predicate) =>
            predicate(value)
            ? (Optional<T>)value
            : (Optional<T>)None.Value;

        /// <summary>
        /// Unwraps through Some&lt;T&gt;'s implicit conversion. The Func overload calls whenNone
        /// only when there is no value.
        /// </summary>
        public static T Reduce<T>(this Optional<T> optional, T whenNone) =>
            optional is Some<T> some
            ? some
            : whenNone;

        public static T Reduce<T>(this Optional<T> optional, Func<T> whenNone) =>
            optional is Some<T> some
                ? some
                : whenNone();
    }
}
