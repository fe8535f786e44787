/*
 * Returns a type's custom attributes of type T or its subclasses, optionally including inherited
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Gandalf
{
    public static class TypeExtensions
    {
        public static IEnumerable<T> GetCustomAttributes<T>(this Type type, bool inherit) where T:Attribute => type.GetCustomAttributes(typeof(T), inherit).OfType<T>();
    }
}
