using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Renlerio.Core.Utility
{
    /// <summary>
    /// Provides heuristic formatting for % values that will be interpreted as fractional values on the backend. This
    /// is required because the PFDB tags are formatted in a way that causes reading or entering a plain number to be
    /// interpreted as a fractional value. e.g. Entering a revenue escalation of 5% should be interpreted as 5% by PFDB.
    /// However, PFDB formats the tag in a way that this will be interpreted as 500%. To resolve this we always
    /// interpret values displayed in the UI or entered by the user as a percentage according to the rules outlined
    /// in TryGetPercentValue.
    /// </summary>
    public static class PercentFormatHelper
    {
        /// <summary>
        /// Attempts to resolve a percentage value using heuristics. Values containing a % are always divided by 100.
        /// User input without a % is divided by 100 when it is at least 1 or at most -1, simulating what a user would
        /// typically expect from entering a percentage value; smaller values are taken to be fractions already. For
        /// example, 5 will be resolved to 0.05. If a user enters a value of .09, we will resolve this to 0.09 since we
        /// interpret this to mean 9%.
        /// </summary>
        /// <param name="input">The string pattern to evaluate for a percentage value</param>
        /// <param name="isUserInput">Indicates this value is entered by a user as user input, versus a value in the UI.</param>
        /// <param name="result">Contains the resolved value when <c>true</c> if the value is resolved, or 0 if it
        /// could not be resolved correctly.</param>
        public static bool TryGetPercentValue(string input, bool isUserInput, out decimal result)
        {
            // Matches an optional minus, then digits with an optional fraction, or a leading-dot
            // fraction such as ".09". Only the first number in the input is used; surrounding text
            // such as "%" is ignored.
            var regex = new Regex(@"-?(\d+(\.\d+)?|(\.?)\d+)", RegexOptions.ExplicitCapture);
            // input must not be null; Regex.Match throws on null.
            Match match = regex.Match(input);
            decimal value;
            // Invariant culture keeps "." as the decimal separator whatever the UI culture is.
            if (match.Success && Decimal.TryParse(match.Captures[0].Value, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value))
            {
                // && binds tighter than ||, so a "%" always divides. For example, "0.5%" gives
                // 0.005, user input "5" gives 0.05, user input "0.5" stays 0.5, and a UI value "5"
                // stays 5.
                if (input.Contains("%") || isUserInput && (value <= -1.0m || value >= 1.0m))
                {
                    value = value / 100.0m;
                }

                result = value;
                return true;
            }

            result = 0.0m;
            return false;
        }
    }
}
