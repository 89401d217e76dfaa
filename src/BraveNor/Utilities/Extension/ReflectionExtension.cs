/*
 * Reads property values by a dotted path through reflection, with an optional conversion of the
 * result to a requested type.
 */
using System;
using System.Reflection;

namespace BraveNor.Utilities.Extension
{
    public static class ReflectionExtension
    {
        public static object GetPropValue(this object obj, string name)
        {
            // For "Address.City" it reads Address and then City on that result. A null along the
            // way or an unknown public property name gives null.
            foreach (var part in name.Split('.'))
            {
                if (obj == null) { return null; }

                PropertyInfo info = obj.GetType().GetProperty(part);
                if (info == null) { return null; }

                obj = info.GetValue(obj, null);
            }
            return obj;
        }

        public static T GetPropValue<T>(this object obj, string name)
        {
            object retval = GetPropValue(obj, name);
            // A missing or null value gives default(T), so 0 for int rather than an exception.
            if (retval == null) { return default(T); }

            // throws InvalidCastException if types are incompatible
            if (retval is T)
            {
                return (T)retval;
            }
            else
            {
                // Values of another type go through Convert.ChangeType, so an int 5 requested as
                // string becomes "5".
                return (T)Convert.ChangeType(retval, typeof(T));
            }
        }
    }
}
