/*
 * Attaches a full name and order to enum fields. GetFullName returns the FullName of the first
 * EnumFullNameAttribute on the field named by the value's ToString, or that ToString when there is
 * no such field or attribute.
 */
using System;
using System.Reflection;

namespace Renlerio.Core.Utility
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class EnumFullNameAttribute : Attribute
	{
		public EnumFullNameAttribute(string fullName, int order = 0)
		{
			FullName = fullName;
			Order = order;
		}

		public string FullName { get; }
        public int Order { get; }

		/// <summary>
		/// Similar to a Description for enums. 
		/// </summary>
		public static string GetFullName<T>(T value) where T : struct
		{
            var attr = getEnumFullNameAttribute(value);
		    // Example: an enum value without the attribute, or an undefined numeric value such as
		    // 7, returns its ToString text, here "7".
		    return attr?.FullName ?? value.ToString();
		}

		private static EnumFullNameAttribute getEnumFullNameAttribute<T>(T sourceValue) 
		{
			var field = typeof(T).GetField(sourceValue.ToString());

			if (field != null)
			{
				var attribs = field.GetCustomAttributes<EnumFullNameAttribute>(false) as EnumFullNameAttribute[];
				if (attribs != null && attribs.Length > 0)
				{
					return attribs[0];
				}
			}

			return null;
		}
	}
}
