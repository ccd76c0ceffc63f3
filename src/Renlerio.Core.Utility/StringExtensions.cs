/*
 * Extension and helper methods for strings, enums, secure strings and string builders, plus
 * SplitGroupMatch, the item type that SplitGroups returns. Most comparison helpers ignore case.
 * StartsWith, EndsWith, EndsWithAny, IsEqualTo and Replace use the invariant culture, while
 * IndexOf, IsInText and Extract use the current culture. Apart from the compiled Base64 pattern
 * the methods keep no shared state, but several call one another: Replace delegates to its generic
 * overload, EndsWithAny calls EndsWith and IsInText calls IndexOf. Null handling differs from
 * method to method, so each null case is noted where the code decides it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Renlerio.Core.Utility
{
    /// <summary>
    /// One piece of a SplitGroups result. It holds either the text between a matched prefix and
    /// suffix (IsMatch true) or text outside any group (IsMatch false), and Depth is how many
    /// groups enclose it.
    /// </summary>
    public class SplitGroupMatch
    {
        public SplitGroupMatch(string text, bool isMatch = true, int depth = 0)
        {
            this.Text = text;
            this.IsMatch = isMatch;
            this.Depth = depth;
        }

        public string Text { get; }

        public bool IsMatch { get; }

        public int Depth { get; }

        public override string ToString() => string.Format("Depth: {0}, Match: {1}, Text: {2}", this.Depth, this.IsMatch, this.Text);
    }


    //---------------------------------------------------------------------------------
    // String Extension Function for String Comparison
    //---------------------------------------------------------------------------------
    [DebuggerStepThrough]
    public static class StringExt
    {
        //------------------------------------------------------------------
        // String Comparison
        //------------------------------------------------------------------
        public static bool AreEqual(this string s1, string s2)
        {
            // string.Compare treats two nulls as equal, so a null compared with null gives true,
            // while null compared with any string gives false.
            return string.Compare(s1, s2, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        public static bool IsEqualTo(this string s1, string s2)
        {
            // Same comparison as AreEqual: culture-invariant and case-insensitive, with the same
            // null behaviour.
            return string.Compare(s1, s2, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        public static bool IsEqualToAny(this string s1, IEnumerable<string> candidates)
        {
            // Each candidate becomes the receiver of IsEqualTo, which as an extension method
            // accepts a null candidate. A null sequence throws from Any.
            return candidates.Any(s => s.IsEqualTo(s1));
        }

        /// <summary>
        /// This is not an extension method, so it is called as StringExt.StartsWith. Unlike
        /// string.StartsWith, an empty value gives false here.
        /// </summary>
        public static bool StartsWith(string source, string value)
        {
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(value))
                return false;

            return source.StartsWith(value, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool StartsWith(string source, string value, int startIndex)
        {
            if (startIndex == 0)
            {
                return StartsWith(source, value);
            }

            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(value))
                return false;
            
            // This guard keeps CompareInfo.Compare from being handed a range past the end.
            // Example: StartsWith("abcDEF", "def", 3) checks 3 + 3 = 6 ≤ 6, then compares "DEF"
            // with "def" ignoring case and returns true.
            if (startIndex + value.Length > source.Length)
                return false;

            return CultureInfo.InvariantCulture.CompareInfo.Compare(source, startIndex, value.Length, value, 0, value.Length, CompareOptions.IgnoreCase) == 0;
        }

        public static bool EndsWith(string source, string value)
        {
            // A null or empty value yields false, so EndsWithAny never matches on an empty entry
            // in its list.
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(value))
                return false;

            return source.EndsWith(value, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool EndsWithAny(this string source, string[] values)
        {
            if (string.IsNullOrEmpty(source) || values == null || values.Length == 0)
                return false;

            for (int i = 0; i < values.Length; ++i)
                if (EndsWith(source, values[i]))
                    return true;

            return false;
        }

        public static int IndexOf(string source, string value)
        {
            // Uses the current culture, unlike the invariant comparisons above, and returns -1
            // when the value is not found. IsInText is built on this.
            return CultureInfo.CurrentCulture.CompareInfo.IndexOf(source, value, CompareOptions.IgnoreCase);
        }

        public static bool Contains(
            string source,
            string value,
            StringComparison comparison = StringComparison.InvariantCultureIgnoreCase)
        {
            // A null source counts as containing nothing, while a null value throws from
            // string.IndexOf.
            if (source == null)
                return false;

            return source.IndexOf(value, comparison) >= 0;
        }

        public static bool Contains(this string s, string value, bool ignoreCase)
        {
            // Uses an ordinal comparison, unlike the overload above, and a null receiver throws.
            return s.IndexOf(value, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0;
        }

        public static bool IsInText(string source, string value)
        {
            return IndexOf(source, value) >= 0;
        }

        //
        // Replace
        //
        public static string Replace(
            this string source,
            string oldValue,
            string newValue,
            StringComparison comparison = StringComparison.InvariantCultureIgnoreCase)
        {
            // Wraps the fixed replacement text in a delegate that ignores its state.
            return Replace<object>(source, oldValue, _ => newValue, null, comparison);
        }

        public static string Replace<T>(
            this string source,
            string oldValue,
            Func<T, string> newValue,
            T state,
            StringComparison comparison = StringComparison.InvariantCultureIgnoreCase)
        {
            // An empty oldValue would match at every position, so the source is returned as is. A
            // null source with a non-empty oldValue throws at the IndexOf below.
            if (string.IsNullOrEmpty(oldValue))
                return source;

            int idx = source.IndexOf(oldValue, comparison);
            if (-1 == idx)
                return source;

            StringBuilder builder = new StringBuilder();

            int oriIdx = 0;
            // Each new search starts just after the previous match, so inserted text is never
            // rescanned and overlapping matches are not found. Example: "aXbxc" with oldValue "x"
            // and newValue "-" gives "a-b-c", since case is ignored.
            for (; -1 != idx; idx = source.IndexOf(oldValue, idx, comparison))
            {
                builder.Append(source.Substring(oriIdx, idx - oriIdx));
                // The delegate runs once per match, so it can return a different string each time.
                builder.Append(newValue(state));
                idx += oldValue.Length;
                oriIdx = idx;
            }

            builder.Append(source.Substring(oriIdx));

            return builder.ToString();
        }

        public static string TrimRepeatedWhitespace(this string source)
        {
            if (string.IsNullOrEmpty(source))
                return source;

            var sb = new StringBuilder();
            var prevIsWhitespace = false;

            // Trimming first means the result never starts or ends with a space.
            var s = source.Trim();

            for (var i = 0; i < s.Length; ++i)
            {
                var ch = s[i];

                if (!char.IsWhiteSpace(ch))
                {
                    sb.Append(ch);
                    prevIsWhitespace = false;
                }
                else
                {
                    // Any run of whitespace collapses to one space, for example "a \t\n b" becomes
                    // "a b".
                    if (!prevIsWhitespace)
                    {
                        sb.Append(' ');
                    }

                    prevIsWhitespace = true;
                }
            }

            return sb.ToString();
        }

        // Base-64
        public static string Base64Encode(string source)
        {
            return Base64Encode(source, Encoding.UTF8);
        }

        public static string Base64Encode(string source, Encoding encoding)
        {
            // Any failure, for example a null source, returns the source unchanged instead of
            // throwing.
            try
            {
                var arr = encoding.GetBytes(source);
                return Convert.ToBase64String(arr);
            }
            catch (Exception)
            {
                return source;
            }
        }

        public static string Base64Encode(string source, int startIndex, int count)
        {
            return Base64Encode(source, Encoding.UTF8, startIndex, count);
        }

        public static string Base64Encode(string source, Encoding encoding, int startIndex, int count)
        {
            try
            {
                // The first call sizes the buffer and the second fills it. An out-of-range
                // startIndex or count lands in the catch and returns the whole source.
                var buffSize = encoding.GetByteCount(source.ToCharArray(), startIndex, count);
                var buffer = new byte[buffSize];
                encoding.GetBytes(source, startIndex, count, buffer, 0);
                return Convert.ToBase64String(buffer);
            }
            catch (Exception)
            {
                return source;
            }
        }

        public static string Base64Decode(string source)
        {
            return Base64Decode(source, Encoding.UTF8);
        }

        public static string Base64Decode(string source, Encoding encoding)
        {
            try
            {
                // Text that is not valid Base64 throws here and is returned unchanged by the
                // catch.
                var arr = Convert.FromBase64String(source);
                return encoding.GetString(arr);
            }
            catch (Exception)
            {
                return source;
            }
        }

        //
        // Extract
        //
        public static string Extract(this string source, string prefix, string suffix, string defaultValue)
        {
            if (source == null)
                return defaultValue;

            // A null or empty prefix means extraction starts at the beginning of the string.
            bool onlySuffix = string.IsNullOrEmpty(prefix);
            int prefixIdx = 0;
            var compareInfo = CultureInfo.CurrentCulture.CompareInfo;

            if (!onlySuffix)
            {
                prefixIdx = compareInfo.IndexOf(source, prefix, CompareOptions.IgnoreCase);
                if (-1 == prefixIdx)
                    return defaultValue;
            }

            int prefixLength = onlySuffix ? 0 : prefix.Length;
            // The suffix is searched for only after the end of the prefix, and a missing or empty
            // suffix takes the rest of the string. Example: Extract("id=[42] x", "[", "]", null)
            // finds "[" at 3 and "]" at 6, then returns Substring(4, 2) = "42".
            int suffixIdx = string.IsNullOrEmpty(suffix) ? source.Length : compareInfo.IndexOf(source, suffix, prefixIdx + prefixLength, CompareOptions.IgnoreCase);
            if (-1 == suffixIdx)
                suffixIdx = source.Length;

            return source.Substring(prefixIdx + prefixLength, suffixIdx - (prefixIdx + prefixLength));
        }

        //
        // Left, Right
        //
        public static string Left(this string source, int length)
        {
            // A null source throws. A length at or above the string's length returns the string
            // itself.
            return source.Length <= length ? source : source.Substring(0, length);
        }

        public static string Right(this string source, int length)
        {
            // Takes the last length characters, for example "abcdef".Right(2) gives "ef".
            return source.Length <= length ? source : source.Substring(source.Length - length, length);
        }

        //
        // RemoveAccelerators
        //
        public static string RemoveAccelerators(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            var sb = new StringBuilder(text.Length);

            var idx = 0;
            do
            {
                var chr = text[idx];
                // A lone '&' is dropped and "&&" becomes one literal '&'. So "&File && Edit" gives
                // "File & Edit", and a trailing '&' is dropped too.
                if (chr == '&')
                {
                    if (idx + 1 < text.Length)
                    {
                        var nextChr = text[idx + 1];
                        if (nextChr == '&')
                        {
                            sb.Append('&');
                            ++idx;
                        }
                    }
                }
                else
                {
                    sb.Append(chr);
                }
            }
            while (++idx < text.Length);

            return sb.ToString();
        }

        // 
        // Character specific extensions
        // 
        public static string RemoveChars(this string text, params char[] chars) => new string(text.Where(c => !chars.Contains(c)).ToArray());

        //
        // Misc
        //
        public static string Repeat(this string value, int count)
        {
            // Null, empty or a count of zero or less returns value unchanged, not an empty string.
            if (string.IsNullOrEmpty(value) || count <= 0)
                return value;

            var sb = new StringBuilder(value.Length * count);

            for (int i = 0; i < count; ++i)
                sb.Append(value);

            return sb.ToString();
        }

        public static string TrimSlash(this string source)
        {
            if (string.IsNullOrEmpty(source))
                return source;

            // Removes every trailing slash of either kind, so "a/b//\" gives "a/b".
            return source.TrimEnd(new[] { '/', '\\' });
        }

        public static string[] Split(this string source, int length)
        {
            if (length <= 0)
                throw new ArgumentOutOfRangeException(nameof(length), "Length must be positive.");

            // A null source gives a one-element array that holds null.
            if (source == null)
                return new string[1];

            if (source.Length == 0)
                return new[] { string.Empty };

            if (length > source.Length)
                return new[] { source };

            int resultIndex = 0;
            int startIndex = 0;
            // The count is rounded up so a shorter last piece gets its own slot. Example:
            // "abcdefg" with length 3 gives 7 / 3 = 2, plus 1, so 3 pieces: "abc", "def", "g".
            var result = new string[source.Length / length + ((source.Length % length) > 0 ? 1 : 0)];

            while (resultIndex < result.Length)
            {
                result[resultIndex++] = startIndex + length > source.Length ? source.Substring(startIndex) : source.Substring(startIndex, length);
                startIndex += length;
            }

            return result;
        }

        public static IEnumerable<string> SplitFor(this string source, string eachPrefix)
        {
            // Because this is an iterator, these argument checks run when enumeration starts, not
            // at the call.
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            if (eachPrefix == null)
                throw new ArgumentNullException(nameof(eachPrefix));

            if (eachPrefix.Length == 0)
                throw new ArgumentException("eachPrefix may not be EMPTY.", nameof(eachPrefix));

            int sourceLen = source.Length;
            int prefixLen = eachPrefix.Length;

            int pos = 0;
            int prevPos = 0;
            while (pos != -1)
            {
                // Searching from prevPos + prefixLen skips the prefix that opens the current
                // piece, so every piece after the first begins with eachPrefix. Example: "a;b;c"
                // with ";" yields "a", ";b", ";c", and an empty source yields one empty string.
                int prevEnd = prevPos + prefixLen;
                pos = prevEnd < sourceLen ? source.IndexOf(eachPrefix, prevEnd, StringComparison.InvariantCulture) : -1;
                yield return pos != -1 ? source.Substring(prevPos, pos - prevPos) : source.Substring(prevPos);
                prevPos = pos;
            }
        }

        public static void AppendRange(this StringBuilder sb, IEnumerable<string> items)
        {
            foreach(var item in items)
                sb.Append(item);
        }

        [SecurityPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public static string ConvertToUnsecureString(this SecureString src)
        {
            if (src == null)
                throw new ArgumentNullException(nameof(src));

            // Asserts the unmanaged-code permission that the Marshal calls below need under code
            // access security.
            new SecurityPermission(SecurityPermissionFlag.UnmanagedCode).Assert();
            IntPtr pStr = IntPtr.Zero;

            try
            {
                // Copies the secret into unmanaged memory. The finally block zeroes and frees it
                // whether or not reading it back succeeds, leaving the returned managed string as
                // the only readable copy.
                pStr = Marshal.SecureStringToGlobalAllocUnicode(src);

                return Marshal.PtrToStringUni(pStr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pStr);
            }
        }

        public static unsafe SecureString ConvertToSecureString(this string src)
        {
            if (src == null)
                throw new ArgumentNullException(nameof(src));

            // Pins the string so its characters can be passed by pointer to SecureString, which
            // copies them.
            fixed (char* arr = src)
            {
                var secureStr = new SecureString(arr, src.Length);

                // Making it read-only stops any later holder from appending to or changing the
                // secret.
                secureStr.MakeReadOnly();

                return secureStr;
            }
        }

        public static T ToEnumValue<T>(this string value, T defaultValue = default, bool ignoreCase = false)
        {
            bool valueFound = false;
            var enumType = typeof(T);

            // Null, empty and whitespace-only values return defaultValue without any parsing.
            if (string.IsNullOrWhiteSpace(value))
                return defaultValue;

            T ret = defaultValue;

            try
            {
                // Enum.Parse also accepts numeric text and comma-separated names. Only an
                // ArgumentException sends control on to the XmlEnum lookup.
                ret = (T)Enum.Parse(enumType, value, ignoreCase);
                valueFound = true;
            }
            catch (ArgumentException)
            {
            }

            if (!valueFound)
            {
                // The fallback compares value with XmlEnumAttribute names, ignoring case whatever
                // ignoreCase says. Example: for a member On marked [XmlEnum("on")], "on" with
                // ignoreCase false fails Enum.Parse and is found here. Fields without the
                // attribute are skipped.
                FieldInfo[] fields = enumType.GetFields();
                foreach (FieldInfo field in fields)
                {
                    var attrs = (XmlEnumAttribute[])field.GetCustomAttributes(typeof(XmlEnumAttribute), false);

                    if (attrs.Length > 0)
                    {
                        var attrName = attrs[0].Name;
                        if (StringExt.IsEqualTo(attrName, value))
                        {
                            // Enum members are static fields, so GetValue does not use its
                            // argument as an instance.
                            ret = (T)field.GetValue(enumType);
                            break;
                        }
                    }
                }
            }

            // If neither step matched, this is still defaultValue.
            return ret;
        }

        public static string ToStringValue(this Enum @enum)
        {
            // Reverses the lookup in ToEnumValue, giving the XmlEnum name when present. A combined
            // flags value prints as "A, B", which names no member, so the plain ToString text is
            // returned.
            MemberInfo[] memInfo = @enum.GetType().GetMember(@enum.ToString());

            if (memInfo.Length > 0)
            {
                object[] attr = memInfo[0].GetCustomAttributes(typeof(XmlEnumAttribute), false);
                if (attr.Length > 0)
                    return ((XmlEnumAttribute)attr[0]).Name;
            }

            return @enum.ToString();
        }

        /// <summary>
        /// Accepts only whole four-character groups with standard '=' padding, and an empty string
        /// matches.
        /// </summary>
        static readonly Regex _base64RegEx = new Regex(@"^(?:[A-Za-z0-9+/]{4})*(?:[A-Za-z0-9+/]{2}==|[A-Za-z0-9+/]{3}=|[A-Za-z0-9+/]{4})?$");
        public static bool IsBase64(this string value)
        {
            // Surrounding whitespace is ignored, and a null value throws from Trim.
            return _base64RegEx.IsMatch(value.Trim());
        }

        public static string TruncateTo(this string s, int maxLength, string suffixIfTruncated = "")
        {
            if (suffixIfTruncated == null)
                throw new ArgumentNullException(nameof(suffixIfTruncated));

            if (maxLength < 0)
                throw new ArgumentOutOfRangeException(nameof(maxLength), "maxLength must not be negative.");

            // Example: "HelloWorld".TruncateTo(8, "...") gives "Hello" + "..." = "Hello..." (8
            // characters). When maxLength is shorter than the suffix, the text is cut to maxLength
            // with no suffix, and a null s returns null.
            return s != null
                ? (s.Length <= maxLength ? s : maxLength < suffixIfTruncated.Length ? s.Substring(0, maxLength) : s.Substring(0, maxLength - suffixIfTruncated.Length) + suffixIfTruncated)
                : null;
        }

        public static string FromUnicodeEncodedString(this string src)
        {
            var tags = new string[src.Length / 6];
            for (int index = 0, tagsIndex = 0; index < src.Length; index += 6, tagsIndex++)
            {
                int unicodePoint = int.Parse(src.Substring(index + 2, 4), System.Globalization.NumberStyles.HexNumber);
                tags[tagsIndex] = char.ConvertFromUtf32(unicodePoint);
            }
            return string.Join(string.Empty, tags);
        }

        /// <summary>
        /// Option flags for SplitGroups, which can be combined. IncludeNonMatches adds the text
        /// outside groups, and RemoveEmptyEntries drops empty pieces.
        /// </summary>
        [Flags()]
        public enum StringSplitGroupOptions
        {
            None = 0x00,
            IncludeNonMatches = 0x01,
            RemoveEmptyEntries = 0x02
        }

        /// <summary>
        /// Scans once, pushing each prefix position onto a stack. At each suffix it pops the
        /// nearest open prefix and emits the text between them, so inner groups come before their
        /// enclosing group. A match's depth is the number of groups still open after the pop.
        /// Example with '(' and ')' and IncludeNonMatches: "a(b(c)d)e" gives "a" (non-match, 0),
        /// "b" (non-match, 1), "c" (1), "b(c)d" (0), "e" (non-match, 0).
        /// </summary>
        public static IList<SplitGroupMatch> SplitGroups(this string source, char prefix, char suffix, StringSplitGroupOptions options = StringSplitGroupOptions.None)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            var matches = new List<SplitGroupMatch>();
            var tokenStack = new Stack<int>();

            // When prefix and suffix are the same character, an occurrence inside an open group
            // closes it instead of nesting, so such groups never nest.
            var isSamePrefixSuffix = prefix == suffix;

            int idx = 0;
            bool includeNonMatches = options.HasFlag(StringSplitGroupOptions.IncludeNonMatches);
            bool removeEmptyEntries = options.HasFlag(StringSplitGroupOptions.RemoveEmptyEntries);

            for (int srcIdx = 0; srcIdx < source.Length; ++srcIdx)
            {
                var chr = source[srcIdx];

                if (chr == prefix && (!isSamePrefixSuffix || tokenStack.Count == 0))
                {
                    // Text since the last prefix or suffix becomes a non-match only when this
                    // prefix does not follow it directly. Its depth is counted before the push.
                    if (includeNonMatches && ((srcIdx > 0 && matches.Count == 0) || srcIdx != idx))
                    {
                        var nonMatchStr = source.Substring(idx, srcIdx - idx);
                        if (!string.IsNullOrEmpty(nonMatchStr) || !removeEmptyEntries)
                        {
                            matches.Add(new SplitGroupMatch(nonMatchStr, false, tokenStack.Count));
                        }
                    }

                    tokenStack.Push(srcIdx);
                    idx = srcIdx + 1;
                }
                else if (chr == suffix && tokenStack.Count > 0)
                {
                    // A suffix with no open prefix is treated as ordinary text. Text between an
                    // inner suffix and the outer suffix, like "d" in "a(b(c)d)e", appears only as
                    // part of the outer match.
                    int prefixIdx = tokenStack.Pop() + 1;
                    var matchStr = source.Substring(prefixIdx, srcIdx - prefixIdx);
                    if (!string.IsNullOrEmpty(matchStr) || !removeEmptyEntries)
                    {
                        matches.Add(new SplitGroupMatch(matchStr, true, tokenStack.Count));
                    }

                    idx = srcIdx + 1;
                }
            }

            // Trailing text after the last prefix or suffix. After an unclosed prefix its depth
            // stays above zero.
            if (includeNonMatches && idx != source.Length)
            {
                var nonMatchStr = source.Substring(idx, source.Length - idx);
                if (!string.IsNullOrEmpty(nonMatchStr) || !removeEmptyEntries)
                {
                    matches.Add(new SplitGroupMatch(nonMatchStr, false, tokenStack.Count));
                }
            }

            return matches;
        }

        public static IEnumerable<string> EnumLines(this string s)
        {
            // A null string yields nothing, and so does an empty one, because ReadLine returns
            // null at once.
            if (s == null)
                yield break;

            using (var reader = new System.IO.StringReader(s))
            {
                bool eos = false;
                while (!eos)
                {
                    // ReadLine splits on \r, \n and \r\n, and a final line break adds no empty
                    // line. The reader is disposed when enumeration ends or is abandoned.
                    var line = reader.ReadLine();
                    eos = line == null;
                    if (!eos)
                    {
                        yield return line;
                    }
                }
            }
        }

        /// <summary>
        /// Example: keys ["Password"] on "User=bob;Password=secret pw" gives
        /// "User=bob;Password=****** pw". A value runs up to the next whitespace or semicolon. Keys
        /// are joined into the pattern unescaped, so they are read as regex syntax and matched
        /// case-sensitively.
        /// </summary>
        public static string MaskKeyValueString(string text, IList<string> keys, string mask = "******")
        {
            // Regex pattern should look something like: (?:Something|Another|xKey)+=([^\s\;]+)

            var pattern = $@"(?:{string.Join("|", keys)})+=([^\s\;]+)";

            var sb = new StringBuilder(text);
            var rx = new Regex(pattern);
            var matches = rx.Matches(text);
            var endIdx = matches.Count - 1;

            // Start replacement from the end to the start so it doesn't blow up the length index
            for (int i = endIdx; i > -1; --i)
            {
                var match = matches[i];

                if (match.Groups.Count != 2)
                    continue;

                var valueMatch = match.Groups[1];

                sb.Remove(valueMatch.Index, valueMatch.Length);
                sb.Insert(valueMatch.Index, mask);
            }

            return sb.ToString();
        }

        public static int SafeParseInt(this string s, int defaultValue)
        {
            int i;
            // Parses an integer with the current culture. Null, empty, non-numeric or out-of-range
            // text gives defaultValue.
            return int.TryParse(s, out i)
                ? i
                : defaultValue;
        }

        public static string BeforeChar(this string str, char beforeThis)
        {
            if (str == null)
                return null;

            var pos = str.IndexOf(beforeThis);
            // A separator at index 0 is treated like a missing one and gives an empty string. So
            // "key=val".BeforeChar('=') gives "key", and "=val" gives "".
            return pos > 0 ? str.Substring(0, pos) : string.Empty;
        }

        public static string AfterPrefix(this string str, string prefix)
        {
            if (str == null)
                return null;

            // This resolves to the instance string.StartsWith, which is case- and
            // culture-sensitive, and a null prefix throws. Without the prefix the result is empty,
            // not the original string.
            return str.StartsWith(prefix) ? str.Substring(prefix.Length) : string.Empty;
        }
    }
}
