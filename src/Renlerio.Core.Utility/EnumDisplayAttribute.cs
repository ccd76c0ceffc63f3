/*
 * Marks enum fields with a display name and order, and maps an enum value back to its display
 * name. The value is reflected to its named field, and the first EnumDisplayAttribute found there
 * is used. When the field or attribute is missing, the value's ToString is used instead.
 */
using System;
using System.Reflection;

namespace Renlerio.Core.Utility
{
    /// <summary>
    /// Helps store a name that can be displayed for an enum value 
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class EnumDisplayAttribute : Attribute
    {
        public EnumDisplayAttribute(string displayName, int displayOrder = 0)
        {
            DisplayName = displayName;
            DisplayOrder = displayOrder;
        }

        public string DisplayName { get; }
        public int DisplayOrder { get; }

        /// <summary>
        /// Similar to a Description for enums. 
        /// </summary>
        public static string GetDisplayName<T>(T value) where T : struct
        {
            var attr = getEnumDisplayAttribute(value);
            // Example: for a value with no attribute, or a combined flags value whose ToString is
            // "A, B" and matches no field, the ToString text comes back unchanged.
            return attr?.DisplayName ?? value.ToString();
        }

        private static EnumDisplayAttribute getEnumDisplayAttribute<T>(T sourceValue)
        {
            // A value the enum does not define turns into a number string, which names no field,
            // so the result is null.
            var field = typeof(T).GetField(sourceValue.ToString());

            if (field != null)
            {
                if (field.GetCustomAttributes<EnumDisplayAttribute>(false) is EnumDisplayAttribute[] attribs && attribs.Length > 0)
                {
                    return attribs[0];
                }
            }

            return null;
        }
    }
}
