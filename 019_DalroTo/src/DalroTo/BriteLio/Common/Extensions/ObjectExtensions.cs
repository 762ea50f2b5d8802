/*
 * Reports whether a value equals the default of its type, including value types passed boxed.
 */
using System;

namespace DalroTo.BriteLio.Common.Extensions
{
    internal static class ObjectExtensions
    {
        public static bool IsNullOrDefault<T>(this T argument)
        {
            // deal with normal scenarios
            if (Equals(argument, default(T))) return true;

            // deal with non-null nullables
            Type methodType = typeof (T);
            if (Nullable.GetUnderlyingType(methodType) != null) return false;

            // deal with boxed value types
            Type argumentType = argument.GetType();
            // When T is object and the argument is a boxed int 0, default(T) is null. The argument
            // is therefore compared with a new int instead, which is 0, so the result is true.
            if (argumentType.IsValueType && argumentType != methodType)
            {
                object obj = Activator.CreateInstance(argument.GetType());
                return obj.Equals(argument);
            }

            return false;
        }
    }
}
