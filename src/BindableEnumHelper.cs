/*
 * Turns enum types into lists of value, text and sort-order entries for data binding, reading the
 * display name and position from an EnumDisplayAttribute on each enum field when one is present.
 * Each public method picks a set of enum values through a private getEnumValues overload, looks up
 * each value's attribute with getEnumDisplay, and sorts by Order and then Text. A value without an
 * attribute falls back to its ToString name for text and its integer value for order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Renlerio.Core.Utility {
    public static class BindableEnumHelper {
        public static IEnumerable<BindableEnumValue> GetEnumValues<T>(bool includeAll = false, IList<Enum>? usedValues = null)  where T : struct {
            // Unlike the Type overloads, values without an attribute are dropped unless includeAll
            // is true. A non-null usedValues keeps only the values it contains.
            return getEnumValues(typeof(T), includeAll, usedValues).OrderBy(v => v.Order).ThenBy(v => v.Text);
        }

        public static IEnumerable<BindableEnumValue> GetEnumValues(Type enumType) {
            // getEnumValues(enumType) binds to the one-parameter overload, so every defined value
            // is listed. For example, an unattributed value 3 named Red gets Text "Red" and Order
            // 3.
            var result = getEnumValues(enumType).Select(v => new { v, attribute = getEnumDisplay(enumType, v) }).Select(a => new BindableEnumValue(a.v, a.attribute?.DisplayName ?? a.v.ToString(), a.attribute?.DisplayOrder ?? Convert.ToInt32(a.v)));
            return result.OrderBy(x => x.Order).ThenBy(x => x.Text);
        }

        /// <summary>
        /// Each object in values is converted with Enum.ToObject, and duplicates are kept. A number
        /// with no named member shows its digits as Text.
        /// </summary>
        public static IEnumerable<BindableEnumValue> GetEnumValues(Type enumType, IList<object> values) {
            var result = getEnumValues(enumType, values).Select(v => new { v, attribute = getEnumDisplay(enumType, v) }).Select(a => new BindableEnumValue(a.v, a.attribute?.DisplayName ?? a.v.ToString(), a.attribute?.DisplayOrder ?? Convert.ToInt32(a.v)));
            return result.OrderBy(x => x.Order).ThenBy(x => x.Text);
        }

        public static string GetEnumDisplayString<T>(T value) where T : struct {
            return getEnumDisplay(typeof(T), value)?.DisplayName ?? value.ToString();
        }

        private static IEnumerable<Enum> getEnumValues(Type enumType) {
            foreach (Enum value in Enum.GetValues(enumType)) {
                yield return value;
            }
        }

        private static IEnumerable<Enum> getEnumValues(Type enumType, IList<object> values) {
            foreach (object value in values) {
                yield return (Enum)Enum.ToObject(enumType, value);
            }
        }

        private static IEnumerable<BindableEnumValue> getEnumValues(Type enumType, bool includeAll = false, IList<Enum>? usedValues = null) {
            foreach (Enum value in Enum.GetValues(enumType)) {
                if (usedValues == null || usedValues.Contains(value)) {
                    EnumDisplayAttribute? attribute = getEnumDisplay(enumType, value);

                    if (attribute is not null) {
                        yield return new BindableEnumValue(value, attribute);
                    } else if (includeAll) {
                        yield return new BindableEnumValue(value, new EnumDisplayAttribute(value.ToString(), Convert.ToInt32(value)));
                    }
                }
            }
        }

        private static EnumDisplayAttribute? getEnumDisplay(Type enumType, object value) {
            // Looks up the field by the value's name. A combined flags value such as "A, B" or an
            // undefined number matches no field, so this returns null and callers fall back to
            // ToString.
            FieldInfo? fi = enumType.GetField(value.ToString()!);
            if (fi is null) return null;

            return fi.GetCustomAttributes(typeof(EnumDisplayAttribute), false) is EnumDisplayAttribute[] attributes && attributes.Length > 0 ? attributes[0] : null;
        }
    }

    public sealed class BindableEnumValue {
        public BindableEnumValue(Enum value, string text, int order) {
            Value = value;
            Text = text;
            Order = order;
        }

        public BindableEnumValue(Enum value, EnumDisplayAttribute displayAttribute) {
            Value = value;
            Text = displayAttribute.DisplayName;
            Order = displayAttribute.DisplayOrder;
        }

        public Enum Value { get; }

        public string Text { get; }

        public int Order { get; }
    }
}
