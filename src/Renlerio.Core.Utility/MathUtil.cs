/*
 * Converts non-negative ints to and from base-36 text using the digits 0-9 then A-Z, and splits a
 * decimal into whole and fractional parts. Both ToBase36 overloads call fillBase36, which fills a
 * zero-padded string from its right end, least significant digit first.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Renlerio.Core.Utility
{
    /// <summary>
    /// Series of utilities for handling math related issues.
    /// </summary>
    [DebuggerStepThrough]
    [SuppressMessage("ReSharper", "LoopCanBeConvertedToQuery")]
    public static class MathUtil
    {
        private const string Base36Chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        public static string ToBase36(int input)
        {
            string defaultString = new string('0', 6);
            // Six digits are enough for any non-negative int, since 36^6 exceeds int.MaxValue. The
            // returned start index drops the padding, so 1295 gives "ZZ" and 0 gives "0".
            return defaultString.Substring(fillBase36(defaultString, input));
        }

        public static string ToBase36(int input, int length)
        {
            string formattedString = new string('0', length);
            // Leading zeros are kept, so ToBase36(35, 3) gives "00Z". A value that needs more than
            // length digits throws ArgumentException.
            fillBase36(formattedString, input);

            return formattedString;
        }

        private static unsafe int fillBase36(string str, int input)
        {
            int index = str.Length;

            fixed (char* ptr = str)
            {
                do
                {
                    index--;
                    if (index < 0) throw new ArgumentException("Not enough digits to accommodate request for Base36-encoded value.  Requested digits: " + str.Length + ", value: " + input);

                    ptr[index] = Base36Chars[input % 36];
                    input /= 36;
                } while (input != 0);
            }

            return index;
        }

        public static int FromBase36(string input)
        {
            double result = 0;
            int inputLength = input.Length;
            // Walks from the last character leftwards, adding each digit times 36 to the power of
            // its position. Letters are case-insensitive, so "zz" gives 35 + 35*36 = 1295. An
            // empty string gives 0.
            for (int index = inputLength; index > 0; index--)
            {
                int digit = Base36Chars.IndexOf(char.ToUpperInvariant(input[index - 1]));
                if (digit < 0) throw new FormatException("Not a Base36 digit: " + input[index - 1]);
                result += digit * Math.Pow(36, inputLength - index);
            }

            return (int)result;
        }

        /// <summary>
        /// Decompose a decimal numer into whole and fractional parts.
        /// </summary>
        /// <param name="num">The decimal number.</param>
        /// <returns>A tuple containing the whole number, fractional part, and a boolean indicator of whether the
        /// fractional part is zero.</returns>
        public static (decimal, decimal, bool) Decompose(this decimal num)
        {
            // Truncate rounds toward zero and % keeps the dividend's sign, so -2.75 gives (-2,
            // -0.75, false).
            var whole = Decimal.Truncate(num);
            var frac = num % Decimal.One;
            return (whole, frac, Decimal.Equals(frac, Decimal.Zero));
        }
    }
}
