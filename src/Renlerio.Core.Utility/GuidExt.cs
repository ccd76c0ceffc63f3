/*
 * Turns strings into Guids, using fallbacks instead of exceptions. It also tests for the empty
 * Guid and pulls Guid-shaped text out of a longer string with a case-insensitive regex that is
 * built on first use and then cached. DebuggerStepThrough makes the debugger step over these
 * methods.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Renlerio.Core.Utility
{
    [DebuggerStepThrough]
    public static class GuidExt
    {
        #region Fields and Constants

        private const string GuidGroupName = "guid";

        private static Regex _stringWithGuid;

        private static Regex StringWithGuid
        {
            // The leading greedy .* backtracks from the end, so with two Guids in the text the
            // last one is captured. Example: "a 1111…-… b 2222…-…" yields the 2222 Guid. Braces or
            // parentheses around it are optional.
            get => _stringWithGuid ?? (_stringWithGuid = new Regex(@"^.*[\({]*(?'guid'[0-9a-f]{8}-([0-9a-f]{4}-){3}[0-9a-f]{12})[\)}]*.*$", RegexOptions.IgnoreCase));
        }
        #endregion

        public static Guid GetGuid(string guid, Guid defaultValue)
        {
            try
            {
                // Null or "" returns the default at once, and any other text the constructor
                // rejects, such as "abc", is caught and also gives the default.
                return string.IsNullOrEmpty(guid) ? defaultValue : new Guid(guid);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static bool TryParse(string s, out Guid result)
        {
            var success = true;
            // This uses the constructor and catches its exception, so a null s gives false with
            // Guid.Empty, the same as a malformed string.
            try { result = new Guid(s); }
            catch (Exception) { result = Guid.Empty; success = false; }
            return success;
        }


        public static Guid? ParseNullableSafe(string s)
        {
            if (Guid.TryParse(s, out var result))
            {
                return result;
            }

            return null;
        }
        public static Guid ParseSafe(string s)
        {
            if (Guid.TryParse(s, out var result))
            {
                return result;
            }

            return Guid.Empty;
        }

        public static bool IsEmpty(this Guid guid)
        {
            return guid.CompareTo(Guid.Empty) == 0;
        }

        public static Guid? ExtractGuid(this string value)
        {
            var matches = StringWithGuid.Match(value);
            if (!matches.Success) return null;
            if (matches.Groups.Count <= 0) return null;
            // A successful match means the named group holds hex text in the 8-4-4-4-12 form,
            // which the Guid constructor accepts.
            return new Guid(matches.Groups[GuidGroupName].Value);
        }
    }
}
