/*
 * Checks whether an object's runtime type or any base class is built from a given open generic
 * type, for example typeof(List<>) against a List<int>. Interfaces are not checked, and a null
 * instance gives false.
 */
using System;

namespace Renlerio.Core.Utility
{
    public static class TypeExt
    {
        public static bool IsInstanceOfGenericType(this Type genericType, object instance)
        {
            var type = instance?.GetType();
            while (type != null)
            {
                if (type.IsGenericType &&
                    type.GetGenericTypeDefinition() == genericType)
                {
                    return true;
                }
                type = type.BaseType;
            }
            return false;
        }
    }
}
