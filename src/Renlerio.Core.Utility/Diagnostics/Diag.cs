using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Reflection;
using System.Linq;

using CU = Renlerio.Core.Utility.Globalization.CultureUtil;

namespace Renlerio.Core.Utility.Diagnostics
{
    /// <summary>
    /// <para>
    /// Provides the ability to convert objects and parameters into string representations optimized for
    /// debug output.
    /// </para>
    /// <para>
    /// For these purposes, the noted values are returned in their respective output strings:
    /// </para>
    /// <para>
    /// <c>NULL</c>: <code>"(*Type*) (null)"</code><br />
    /// <c>String.Empty (empty string)</c>: <code>"(empty)"</code><br />
    /// <c>.Length &gt; 0</c>: <code>"\"*string value*\""</code><br />
    /// </para>
    /// </summary>
    public static class Diag
    {

        /// <summary>
        /// These markers are shared by every method, so null and empty read the same in all output.
        /// </summary>
        private const string NullStr = "(null)";
        private const string EmptyStr = "(empty)";

        /// <summary>
        /// Provides the ability to convert <see cref="IDiagnosticOutputable"/>-compliant objects to diagnostic strings. 
        /// </summary>
        /// <param name="obj">The object to gather diagnostic info on.</param>
        /// <param name="linePrefix">String prepended to each line in the string output.</param>
        /// <returns>The diagnostic string.</returns>
        public static string DiagInfo<T>(T obj, string linePrefix = "")
            where T : IDiagnosticOutputable
        {
            return ObjectInfo<T>(obj, (o) => o.ToDebugString(linePrefix));
        }

        /// <summary>
        /// Provides the ability to print the diagnostic string representation given the type and it's unboxed 
        /// value.
        /// </summary>
        /// <param name="type">The type object.</param>
        /// <param name="obj">The value object to be unboxed.</param>
        /// <returns>The diagnostic string.</returns>
        public static string ObjectInfo(Type type, object obj)
        {
            // ChangeType needs obj to be convertible to type, otherwise it throws; a null obj
            // skips the conversion.
            return String.Format("({0}) {1}",
                type.Name,
                (obj == null) ? NullStr : System.Convert.ChangeType(obj, type));
        }

        /// <summary>
        /// Provides the ability to generate a diagnostic <see cref="String"/> describing the given object.
        /// May raise <see cref="FormatException"/> or any other exception raised by the given object's
        /// '`ToString'` implementation. 
        /// </summary>
        /// <param name="obj">The object to report on.</param>
        /// <returns>The diagnostic string.</returns>
        public static string ObjectInfo<T>(T obj)
        {
            // The header uses the static type T, so a value passed as object reads "(Object) ..."
            // whatever its runtime type.
            return String.Format("({0}) {1}",
                typeof(T).Name,
                (obj == null) ? NullStr : obj.ToString());
        }

        /// <summary>
        /// Provides the ability to generate a diagnostic <see cref="String"/> describing the given object using
        /// a specified string format conversion function.
        /// </summary>
        /// <param name="obj">The object to report on.</param>
        /// <param name="toString">The function that converts the object(s) to string format.</param>
        /// <returns>The diagnostic string.</returns>
        public static string ObjectInfo<T>(T obj, Func<T, string> toString)
        {
            return String.Format("({0}) {1}",
                typeof(T).Name,
                (obj == null) ? NullStr : toString(obj));
        }

        /// <summary>
        /// <para>
        /// Provides the ability to print the diagnostic string representation given an enum, including the
        /// following caveats:
        /// </para>
        /// <para>
        /// Accepts any type and uses <see cref="ObjectInfo{T}(T)"/> if type isn't an enum. Prefixes the
        /// string output with the enum's type and underlying type (i.e.,:'<c>Int32</c>') and calls
        /// <see cref="Enum.IsDefined"/> to determine if the string should contain the enum value name or
        /// identify the value as '<c>(undefined)</c>'. This condition ignores flag-generated values.
        /// </para>
        /// </summary>
        /// <typeparam name="T">The given enum type (falls back to <see cref="ObjectInfo{T}(T)"/> if this is
        /// not an enum type).</typeparam>
        /// <param name="obj">The enumeration value.</param>
        /// <returns>The diagnostic string.</returns>
        public static string EnumInfo<T>(T obj)
        {
            // A null value is not an Enum, so it falls back to ObjectInfo.
            if (obj is Enum)
            {
                // Type helper.
                var type = obj.GetType();

                // Enum type actually used for storing this value.
                var underlyingType = Enum.GetUnderlyingType(type);

                // Enum value name if defined, OR a String identifying this value as undefined.
                var enumName = (Enum.IsDefined(type, obj)) ? Enum.GetName(type, obj) : "(undefined)";

                // For example a defined value prints "(DayOfWeek:Int32) Monday:1". A flags
                // combination with no single name prints "(undefined)" before its number.
                return String.Format("({0}:{1}) {2}:{3}",
                    type.Name,
                    underlyingType.Name,
                    enumName,
                    System.Convert.ChangeType(obj, underlyingType));
            }
            else
            {
                return ObjectInfo<T>(obj);
            }
        }

        /// <summary>
        /// <para>
        /// Provides the ability to print the diagnostic string representation given a nullable, including the
        /// following caveats:
        /// </para>
        /// <para>
        /// Accepts any type and uses <see cref="ObjectInfo{T}(T)"/> if type isn't a
        /// <see cref="Nullable{T}"/> (on inspection of its generic type definition).
        /// </para>
        /// </summary>
        /// <typeparam name="T">The given nullable type.</typeparam>
        /// <param name="obj">The nullable argument value.</param>
        /// <returns>The diagnostic string.</returns>
        public static string NullableObjectInfo<T>(T obj)
        {
            // Type helper.
            var type = typeof(T);

            // Matches only when T is declared nullable, e.g. int?. A value passed through object
            // arrives boxed as the inner type and takes the fallback.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)
                && type.GenericTypeArguments != null && type.GenericTypeArguments.Length == 1)
            {
                var innerType = type.GenericTypeArguments[0];

                // A nullable without a value compares equal to null, giving "(Nullable<Int32>)
                // (null)".
                return String.Format("(Nullable<{0}>) {1}",
                    innerType.Name,
                    (obj == null) ? NullStr : obj.ToString());
            }
            else
            {
                return ObjectInfo<T>(obj);
            }
        }

        /// <summary>
        /// Provides the ability to print the diagnostic string representation given an enumerable items.
        /// </summary>
        /// <param name="objects">The objects to report on.</param>
        /// <param name="itemLinePrefix">String prepended to each item line.</param>
        /// <returns>The diagnostic string.</returns>
        public static string DiagListInfo<T>(ICollection<T> objects, string itemLinePrefix)
            where T : IDiagnosticOutputable
        {
            // The same prefix indents both the item line and every line the item renders itself.
            return ObjectListInfo<T>(objects, itemLinePrefix, (o) => o.ToDebugString(itemLinePrefix));
        }

        public static string ObjectListInfo<T>(ICollection<T> objects, string itemLinePrefix, Func<T, string> itemToString)
        {
            var sb = new StringBuilder();

            // The header uses the full type name, while each item line uses the short name from
            // ObjectInfo.
            sb.AppendFormat("({0}) ", typeof(T).FullName);

            if (objects == null)
            {
                sb.Append(NullStr);
            }
            else
            {
                // ":" and a line break follow only when there are items, so an empty collection
                // gives one line with no trailing newline.
                sb.AppendFormat("(collection of {0} items)", objects.Count);
                if (objects.Count > 0)
                {
                    sb.AppendLine(":");

                    int itemCtr = 0;
                    foreach (var item in objects)
                    {
                        sb.AppendFormat("{0}{1,5}: {2}", itemLinePrefix, itemCtr++, ObjectInfo(item, itemToString));
                        sb.AppendLine();
                    }
                }
            }

            return sb.ToString();
        }

        public static string ObjectListInfo<T>(ICollection<T> objects, string itemLinePrefix)
        {
            var sb = new StringBuilder();

            sb.AppendFormat("({0}) ", typeof(T).FullName);

            if (objects == null)
            {
                sb.Append(NullStr);
            }
            else
            {
                sb.AppendFormat("(collection of {0} items)", objects.Count);
                if (objects.Count > 0)
                {
                    sb.AppendLine(":");

                    int itemCtr = 0;
                    foreach (var item in objects)
                    {
                        // {1,5} right-aligns the index in five characters: prefix "  " and item 3
                        // holding 7 give "      3: (Int32) 7".
                        sb.AppendFormat("{0}{1,5}: {2}", itemLinePrefix, itemCtr++, ObjectInfo<T>(item));
                        sb.AppendLine();
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Provides the ability to generate a diagnostic <see cref="String"/> describing the given collection
        /// of objects. May raise <see cref="FormatException"/> or any other exception raised by the given
        /// collected objects' '`ToString()`' implementation. 
        /// </summary>
        /// <param name="objects">The objects to report on.</param>
        /// <returns>The diagnostic string.</returns>
        public static string ObjectListInfo<T>(T[] objects, string itemLinePrefix, Func<T, string> itemToString)
        {
            var sb = new StringBuilder();

            sb.AppendFormat("({0}) ", typeof(T).FullName);

            if (objects == null)
            {
                sb.Append(NullStr);
            }
            else
            {
                // Arrays say "array of" where collections say "collection of".
                sb.AppendFormat("(array of {0} items)", objects.Length);
                if (objects.Length > 0)
                {
                    sb.AppendLine(":");

                    int itemCtr = 0;
                    foreach (var item in objects)
                    {
                        sb.AppendFormat("{0}{1,5}: {2}", itemLinePrefix, itemCtr++, ObjectInfo<T>(item, itemToString));
                        sb.AppendLine();
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Provides the ability to generate a diagnostic <see cref="String"/> describing the given
        /// <see cref="String"/> value. Provides proprietary handling for NULL, empty and zero-lenth strings.
        /// </summary>
        /// <param name="s">The given <see cref="String"/>.</param>
        /// <param name="customFormat">The function to enact on the <see cref="String"/> type to return value.
        /// Default behavior surrounds the string with qutoation marks</param>
        /// <returns>The diagnostic <see cref="String"/>.</returns>
        public static string StringInfo(string s, Func<string, string> customFormat = null)
        {
            // The custom format applies only to non-empty strings; null and empty still give the
            // markers.
            var formatStr = customFormat ?? ((str) => String.Format(@"""{0}""", str));

            return (s == null)
                ? NullStr
                : (s.Length == 0)
                    ? EmptyStr
                    : formatStr(s);
        }

        /// <summary>
        /// Provides the ability to generate a diagnostic <see cref="String"/> describing the given sensitive
        /// <see cref="String"/> value without revealing it. NULL and empty strings are identified as such.
        /// </summary>
        /// <param name="s">The given <see cref="String"/>.</param>
        /// <returns>The diagnostic <see cref="String"/>.</returns>
        public static string SensitiveStringInfo(string s)
        {
            // Neither the value nor its length appears in the output.
            return (s == null)
                ? NullStr
                : (s.Length == 0)
                    ? EmptyStr
                    : @"""[value suppressed]""";
        }

        public static string StringListInfo(IList<string> strings, string itemLinePrefix = "", bool includeQuotes = true)
        {
            var sb = new StringBuilder();

            sb.AppendFormat("(IList<string>) ");

            if (strings == null)
            {
                sb.Append(NullStr);
            }
            else
            {
                sb.AppendFormat("[{0}]", strings.Count);
                if (strings.Count > 0)
                {
                    sb.AppendLine(":");

                    int itemCtr = 0;

                    // Unquoted output gets a header row with a blank index column, marking where
                    // raw line contents start.
                    if (!includeQuotes)
                    {
                        sb.AppendFormat("{0}{1,5}  {2}", itemLinePrefix, " ", "|-------(line contents)------- - - -");
                        sb.AppendLine();
                    }

                    foreach (var item in strings)
                    {
                        // Unquoted items are written raw, so a null item leaves the text after ":
                        // " empty.
                        sb.AppendFormat("{0}{1,5}: {2}", itemLinePrefix, itemCtr++, includeQuotes ? StringInfo(item) : item);
                        sb.AppendLine();
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Provides the diagnostic string representation of the given date, formatted with the default
        /// culture and including its kind.
        /// </summary>
        /// <param name="d">The date value.</param>
        /// <returns>The diagnostic string.</returns>
        public static string DateTimeInfo(DateTime d)
        {
            // The culture is named in the header because the date text depends on it.
            return String.Format("(DateTime:{0}) {1} [{2}]",
                CU.DefaultCulture,
                d.ToString(CU.DefaultCulture),
                d.Kind.ToString());
        }

        /// <summary>
        /// Provides the diagnostic string representation of the given number, formatted with the default
        /// culture.
        /// </summary>
        /// <param name="a">The number value.</param>
        /// <returns>The diagnostic string.</returns>
        public static string NumberInfo(int? a)
        {
            // A null value prints "(null)" instead of a number.
            return String.Format("(int?:{0}) {1}",
                CU.DefaultCulture,
                a?.ToString(CU.DefaultCulture) ?? NullStr);
        }

        /// <summary>
        /// Provides the diagnostic string representation of the given number, formatted with the default
        /// culture.
        /// </summary>
        /// <param name="a">The number value.</param>
        /// <returns>The diagnostic string.</returns>
        public static string NumberInfo(int a)
        {
            return String.Format("(int:{0}) {1}",
                CU.DefaultCulture,
                a.ToString(CU.DefaultCulture));
        }

        /// <summary>
        /// Provides the diagnostic string representation of the given number, formatted with the default
        /// culture.
        /// </summary>
        /// <param name="a">The number value.</param>
        /// <returns>The diagnostic string.</returns>
        public static string NumberInfo(long a)
        {
            return String.Format("(long:{0}) {1}",
                CU.DefaultCulture,
                a.ToString(CU.DefaultCulture));
        }

        /// <summary>
        /// Provides the diagnostic string representation of the given number, formatted with the default
        /// culture.
        /// </summary>
        /// <param name="a">The number value.</param>
        /// <returns>The diagnostic string.</returns>
        public static string NumberInfo(double a)
        {
            return String.Format("(double:{0}) {1}",
                CU.DefaultCulture,
                a.ToString(CU.DefaultCulture));
        }

        /// <summary>
        /// Provides the diagnostic string representation of the given number, formatted with the default
        /// culture.
        /// </summary>
        /// <param name="a">The number value.</param>
        /// <returns>The diagnostic string.</returns>
        public static string NumberInfo(decimal a)
        {
            return String.Format("(decimal:{0}) {1}",
                CU.DefaultCulture,
                a.ToString(CU.DefaultCulture));
        }

        /// <summary>
        /// For example, an object with Id 5 and Name "Ann" gives { (Id, (Object) 5), (Name, "Ann")
        /// }. Property order is whatever reflection returns.
        /// </summary>
        public static string Props(object obj) => "{ " + String.Join(", ", propNvps(obj)) + " }";

        /// <summary>
        /// Indexed properties are skipped because GetValue would need index arguments for them.
        /// Every remaining getter runs and its exceptions propagate; a null obj throws at GetType.
        /// </summary>
        private static IEnumerable<(string PropName, string ValStr)> propNvps(object obj)
            => obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.GetIndexParameters().Length == 0)
                .Select(p => (p.Name, valStr(p.GetValue(obj))));

        private static string valStr(object obj)
        {
            switch (obj)
            {
                case string      s: return Diag.StringInfo(s);
                // Non-string values go through ObjectInfo<object>, so their header always reads
                // "(Object)".
                default:            return ObjectInfo(obj);
            }
        }

    }

}
