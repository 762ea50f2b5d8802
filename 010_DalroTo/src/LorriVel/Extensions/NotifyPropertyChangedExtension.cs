/*
 * Raises PropertyChanged from a lambda such as () => Name. The property name comes from the
 * expression, and the sender is the captured this.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace DalroTo.LorriVel.Extensions
{
    static public class NotifyPropertyChangedExtension
    {
        public static void Raise<T>(this PropertyChangedEventHandler handler, Expression<Func<T>> propertyExpression)
        {
            if (handler == null)
                return;
            var memberExp = propertyExpression.Body as MemberExpression;
            if (memberExp == null)
                return;
            var constantExp = memberExp.Expression as ConstantExpression;
            // Only instance members read directly through this qualify. Static members, or members
            // reached through another object, raise nothing.
            if (constantExp != null)
                handler(constantExp.Value, new PropertyChangedEventArgs(memberExp.Member.Name));
        }
    }
}
