/*
 * Classifies format strings as date/time formats and converts between doubles and common-fraction
 * text. IsDateTimeFormat checks a fixed table of known formats before falling back to a letter
 * test. FormatFraction builds a FractionValue, which holds a sign plus a non-negative numerator
 * and denominator. It comes either from continued-fraction convergents, capped by the
 * denominator's digit count, or from rounding to a given denominator, and it is then rendered in
 * mixed or improper notation with optional reduction. UnformatFraction parses the same textual
 * shapes back through a regex.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;

namespace Renlerio.Core.Utility
{
    /// <summary>
    /// Formatting utility functions for numbers
    /// </summary>
    [SuppressMessage("ReSharper", "ArgumentsStyleNamedExpression")]
    public static class NumberFormatter
    {
        public const string FormatDateTime = "DateTime";

        public const string FormatDateOnly = "DateOnly";

        public const string FormatTimeOnly = "TimeOnly";

        /// <summary>
        /// Records whether a known format has a date part, a time part or both; an exact match
        /// copies these flags into the out parameters.
        /// </summary>
        private class DateTimeFormatInfo
        {
            public readonly string Format;
            public readonly bool HasDateFormat;
            public readonly bool HasTimeFormat;

            public DateTimeFormatInfo(string format, bool hasDateFormat, bool hasTimeFormat)
            {
                Format = format;
                HasDateFormat = hasDateFormat;
                HasTimeFormat = hasTimeFormat;
            }
        }

        /// <summary>
        /// Matching against this table uses string equality, which is ordinal and case-sensitive.
        /// So "yyyy-mm-dd" misses the "yyyy-MM-dd" entry and falls through to the letter test.
        /// </summary>
        static readonly DateTimeFormatInfo[] _predefDateTimeFormats = {
                                                              new DateTimeFormatInfo(FormatDateTime, true, true),
                                                              new DateTimeFormatInfo(FormatDateOnly, true, false),
                                                              new DateTimeFormatInfo(FormatTimeOnly, false, true),      // N.B. M/d/yy HH:mm style does not work here
                                                              new DateTimeFormatInfo("M/d/yy h:mm", true, true),
                                                              new DateTimeFormatInfo("M/d/yy", true, false),
                                                              new DateTimeFormatInfo("d-MM-yyyy", true, false),
                                                              new DateTimeFormatInfo("MMM-yyyy", true, false),
                                                              new DateTimeFormatInfo("yyyy-MM-dd", true, false),
                                                              new DateTimeFormatInfo("yyyy-MM-dd hh:mm:ss", true, true),
                                                              new DateTimeFormatInfo("hh:mm", false, true),
                                                              new DateTimeFormatInfo("hh:mm:ss", false, true), };

        public static IEnumerable<string> GetDateTimeFormats()
        {
            return _predefDateTimeFormats.Select(f => f.Format);
        }

        public static bool IsDateTimeFormat(string format)
        {
            return IsDateTimeFormat(format, out _, out _);
        }

        public static bool IsDateTimeFormat(string? format, out bool isDate, out bool isTime)
        {
            isDate = false;
            isTime = false;

            // The flags are reset first, so they are false on every false return.
            if (String.IsNullOrEmpty(format)) return false;

            // Text wrapped in braces, such as "{0:N2}", is never treated as a date/time format.
            if (format[0] == '{' && format[format.Length - 1] == '}') return false;

            DateTimeFormatInfo dtFormat = _predefDateTimeFormats.FirstOrDefault(f => f.Format == format);
            if (dtFormat != null)
            {
                isDate = dtFormat.HasDateFormat;
                isTime = dtFormat.HasTimeFormat;
                return true;
            }

            // An unlisted format counts as date/time if it contains an m in either case. A 'd'
            // then sets isDate and an 'h' sets isTime, so "dd mmm" returns true with isDate only,
            // and "MM" returns true with neither flag set.
            if (format.IndexOf("m", StringComparison.InvariantCultureIgnoreCase) > -1)
            {
                // invalid format that tokens 'mm' as minutes
                if (format.IndexOf("d", StringComparison.InvariantCultureIgnoreCase) > -1) isDate = true;
                if (format.IndexOf("h", StringComparison.InvariantCultureIgnoreCase) > -1) isTime = true;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Anchored at both ends, with an optional leading hyphen followed by one of three shapes:
        /// whole only ("3"), whole then whitespace then numerator/denominator ("3 1/4"), or
        /// numerator/denominator alone ("1/4"). No spaces are allowed around the slash.
        /// </summary>
        private static readonly Regex _fractionRegex = new Regex(@"
^
(?'SIGN' [-]? )
(   (?'WHOLE' \d+)
  | (?'WHOLE' \d+) \s+ (?'NUMER' \d+) / (?'DENOM' \d+)
  |                    (?'NUMER' \d+) / (?'DENOM' \d+)
)
$
", RegexOptions.IgnorePatternWhitespace | RegexOptions.ExplicitCapture);

        /// <summary>
        /// Format a numeric value as a "common" fraction.
        /// </summary>
        /// <param name="inputNumber">Input value</param>
        /// <param name="mode">Mode of conversion</param>
        /// <param name="arg">Either decimal places or denominator, depending upon <paramref name="mode"/></param>
        /// <param name="notation">Notation for improper fractions</param>
        /// <param name="reduce">True if the numerator should be reduced relative to the denominator</param>
        /// <returns>Formatted fraction string</returns>
        public static string FormatFraction(double inputNumber, FractionFormatMode mode, int arg, ImproperFractionNotation notation, bool reduce)
        {
            // Any mode other than the two handled throws, so fractionValue is assigned before
            // Format is called.
            FractionValue fractionValue;
  	        switch (mode)
  	        {
  	            case FractionFormatMode.GivenPrecision:
                    // Here arg is the largest number of decimal digits the denominator may have;
                    // findRationalApprox requires 1 to 8.
                    fractionValue = findRationalApprox(inputNumber, arg, reduce);
  	                break;
  	            case FractionFormatMode.GivenDenominator:
                    // Here arg is the denominator itself, and the numerator is rounded to the
                    // nearest whole count of 1/arg.
                    fractionValue = decomposeByDenominator(inputNumber, arg, reduce);
  	                break;
  	            default:
  	                throw new ArgumentOutOfRangeException(nameof(mode), mode, "Unsupported format mode");
  	        }

  	        return fractionValue.Format(notation);
        }

        /// <summary>
        /// Unformat a "common" fraction.
        /// There are three possible forms:
        ///   <para> A whole number component followed by a vulgar fraction, with all components separated by whitespace.</para>
        ///   <para> A whole number component only.</para>
        ///   <para> A vulgar fraction only.</para>
        ///   <para> See https://en.wikipedia.org/wiki/Fraction_(mathematics)#Specific_fractions .</para>
        /// Negative numbers are handled by a leading unary minus sign (U+002D : HYPHEN-MINUS).
        /// </summary>
        public static double UnformatFraction(string formattedFraction)
        {
            double result = 0.0;
            // Null is treated as empty text, which cannot match, so it yields 0 like any other
            // unmatched input.
            var match = _fractionRegex.Match(formattedFraction ?? String.Empty);
            if (match.Success)
            {
                var sign  = match.Groups["SIGN" ].Value;
                var whole = match.Groups["WHOLE"].Value;
                var numer = match.Groups["NUMER"].Value;
                var denom = match.Groups["DENOM"].Value;

                // Only the groups of the alternative that matched are non-empty, so each part is
                // added only when it is present.
                if (!String.IsNullOrEmpty(whole))
                {
                    result += Double.Parse(whole);
                }

                if (!String.IsNullOrEmpty(numer) && !String.IsNullOrEmpty(denom))
                {
                    var d = Int32.Parse(denom);
                    // A zero denominator adds nothing, so "2 1/0" gives 2. A denominator too large
                    // for int makes Int32.Parse throw OverflowException.
                    if (0 != d)
                    {
                        result += Double.Parse(numer) / d;
                    }
                }

                // The sign is applied once to the sum, so "-1 3/4" gives -(1 + 0.75) = -1.75
                // rather than -1 + 0.75.
                if (sign == "-")
                {
                    result = (-1.0) * result;
                }
            }

            return result;
        }

        /// <summary>
        /// Find the rational approximation to a real based upon the number of decimal places
        /// specified.
        /// </summary>
        /// See:
        ///   http://www.jstor.org/stable/2969465 (Rounding denominators to denominators with few digits)
        ///   http://en.wikipedia.org/wiki/Continued_fraction
        ///   http://mathworld.wolfram.com/ContinuedFractionRepresentation.html
        ///   http://archives.math.utk.edu/visual.calculus/3/taylor.6/media/fract.html (applet)
        /// <param name="x">Number to find approximation for</param>
        /// <param name="decimalPlaces">The number of decimal places in the rational approximation of the fraction</param>
        private static FractionValue findRationalApprox(double x, int decimalPlaces, bool reduce)
        {
            const int MaxVectorLength = 12;
            const int N = 2;
            const int D = 1;
            const int I = 0;

            if (decimalPlaces < 1 || decimalPlaces > 8) throw new ArgumentOutOfRangeException(nameof(decimalPlaces), decimalPlaces, "Value must be between 1 and 8, inclusive.");

            int i;
            double[] X = new double[MaxVectorLength];
            double[] A = new double[MaxVectorLength];
            double[] H = new double[MaxVectorLength];
            double[] K = new double[MaxVectorLength];

            bool terminate = false;
            bool tooBig = false;

            i = I;
            H[i] = 0.0;
            K[i] = 1.0;
              
            i = D;
            H[i] = 1.0;
            K[i] = 0.0;

            i = N;
            X[i] = x;  // Get the ball rollin
            bool first = true;
            do
            {
                if (first)
                {
                    X[i] = x;
                    first = false;
                }
                else
                {
                    double c = X[i - 1] - A[i - 1];
                    // A remainder of essentially zero means the expansion is exact. No new term is
                    // computed, and the previous slot already holds the final convergent.
                    terminate = Math.Abs(c) <= Double.Epsilon;
                    if (!terminate)
                    {
                        X[i] = 1.0 / c;
                    }
                }

                if (!terminate)
                {
                    A[i] = Math.Floor(X[i]);
                    // Each new numerator and denominator is the new term times the previous value
                    // plus the one before it.
                    H[i] = A[i] * H[i - 1] + H[i - 2];
                    K[i] = A[i] * K[i - 1] + K[i - 2];

                    // nd is the number of digits in the denominator, so K = 106 gives floor(2.03 +
                    // 1) = 3. Once it exceeds decimalPlaces, i is not advanced and the loop stops.
                    var nd = (int) Math.Floor(Math.Log10(K[i]) + 1.0);
                    tooBig = nd > decimalPlaces;
                    if (!tooBig)
                    {
                        i++;
                        // When the buffer is full, the last three slots are copied into slots 0 to
                        // 2 and work resumes at slot N. The recurrence needs only the two terms
                        // before the current one, so the convergents carry on as before.
                        if (i >= MaxVectorLength)
                        {
                            X[I] = X[MaxVectorLength - 3];
                            X[D] = X[MaxVectorLength - 2];
                            X[N] = X[MaxVectorLength - 1];

                            A[I] = A[MaxVectorLength - 3];
                            A[D] = A[MaxVectorLength - 2];
                            A[N] = A[MaxVectorLength - 1];

                            H[I] = H[MaxVectorLength - 3];
                            H[D] = H[MaxVectorLength - 2];
                            H[N] = H[MaxVectorLength - 1];

                            K[I] = K[MaxVectorLength - 3];
                            K[D] = K[MaxVectorLength - 2];
                            K[N] = K[MaxVectorLength - 1];

                            i = N;
                        }
                    }
                }
            }
            while (!tooBig && !terminate);

            // In both exit cases, slot i - 1 holds the last convergent whose denominator fit. For
            // 3.14159 with one decimal place, the convergents are 3/1, 22/7 and 333/106; 106 has
            // three digits, so 22/7 is returned.
            return new FractionValue(H[i - 1], K[i - 1], reduce);
        }

        private static FractionValue decomposeByDenominator(double inputNumber, int denominator, bool reduce)
        {
            // Math.Round rounds half to even by default. So 0.3 with denominator 8 gives
            // round(2.4) = 2, which is 2/8, and 0.3125 * 8 = 2.5 also rounds to 2.
            int numerator = (int)Math.Round(inputNumber * denominator);
            return new FractionValue(numerator, denominator, reduce);
        }

        /// <summary>
        /// Keeps the sign apart from non-negative magnitudes, so formatting can place it on just
        /// the whole part or the numerator.
        /// </summary>
        private sealed class FractionValue
        {
            private readonly int _sign;
            private readonly int _p;
            private readonly int _q;
            private readonly bool _reduce;

            public FractionValue(int numerator, int denominator, bool reduce)
            {
                _sign = Math.Sign(numerator) * Math.Sign(denominator);
                _p = Math.Abs(numerator);
                _q = Math.Abs(denominator);
                _reduce = reduce;
            }

            public FractionValue(double numerator, double denominator, bool reduce) : this(
                (int)Math.Round(numerator), (int)Math.Round(denominator), reduce)
            {
            }

            public string Format(ImproperFractionNotation notation)
            {
                int p = _p;
                int q = _q;
                string str;

                // A denominator of 1, or an improper fraction in Mixed notation, is written with a
                // whole part. Any other notation leaves an improper fraction as p/q.
                if ((q == 1) || ((p >= q) && (notation == ImproperFractionNotation.Mixed)))
                {
                    // The sign goes on the whole part only, so -7/4 in Mixed notation becomes "-1
                    // 3/4".
                    int whole = _sign * (p / q);
                    int rem = p % q;
                    if (rem == 0)
                    {
                        str = $"{whole:0}";
                    }
                    else
                    {
                        if (_reduce)
                        {
                            reduceResult(ref rem, ref q);
                        }

                        str = $"{whole:0} {rem:0}/{q:0}";
                    }
                }
                else
                {
                    // Zero is written as "0" rather than "0/q", whatever the sign.
                    if (0 == p)
                    {
                        str = "0";
                    }
                    else
                    {
                        if (_reduce)
                        {
                            reduceResult(ref p, ref q);
                        }

                        // In this form the sign goes on the numerator, so -7/4 stays "-7/4", and
                        // 6/8 becomes "3/4" when reducing is on.
                        str = $"{_sign * p:0}/{q:0}";
                    }
                }

                return str;
            }

            private void reduceResult(ref int num, ref int denominator)
            {
                int denominatorCommon = calcGCD(num, denominator);
                if (1 == denominatorCommon)
                {
                    return;
                }

                num = num / denominatorCommon;
                denominator = denominator / denominatorCommon;
            }

            /// <summary>
            /// Finds the GCD by repeated subtraction: gcd(6, 8) runs 6,8 -&gt; 6,2 -&gt; 4,2 -&gt;
            /// 2,2 and returns 2. The loop ends only when the two values become equal, which for
            /// positive inputs happens at their GCD.
            /// </summary>
            private int calcGCD(int a, int b)
            {
                a = Math.Abs(a);
                b = Math.Abs(b);
                while (a != b)
                {
                    if (a > b)
                    {
                        a -= b;
                    }
                    else
                    {
                        b -= a;
                    }
                }
                
                return a;
            }
        }
    }
}
