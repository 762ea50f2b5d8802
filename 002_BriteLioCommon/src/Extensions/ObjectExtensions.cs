using System;

namespace BriteLio.Common.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Tells whether the specified argument is null, or holds its default value.
        /// </summary>
        /// <param name="argument">The argument.</param>
        /// <returns><c>true</c> if the supplied argument is null, or holds its default value; otherwise <c>false</c>.</returns>
        public static bool IsNullOrDefault<T>(this T argument)
        {
            // deal with normal scenarios
            if (object.Equals(argument, default(T))) 
                return true;

            // deal with non-null nullables
            Type methodType = typeof(T);
            // A Nullable<T> that holds a value returns false here, even when that value is zero.
            if (Nullable.GetUnderlyingType(methodType) != null) 
                return false;

            // deal with boxed value types
            Type argumentType = argument.GetType();
            // Reached when T is object or an interface and a boxed struct is passed. The value is
            // compared with a new instance of its runtime type, so (object)0 gives true.
            if (argumentType.IsValueType && argumentType != methodType) {
                object obj = Activator.CreateInstance(argument.GetType());
                return obj.Equals(argument);
            }

            return false;
        }
    }
}
