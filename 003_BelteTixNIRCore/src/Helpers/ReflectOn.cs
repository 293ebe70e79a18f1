using System;
using System.Linq.Expressions;
using System.Reflection;

namespace BelteTix.NIR.Core.Helpers
{
    /// <summary>
    /// Takes members of T from expressions, so a renamed member breaks the build instead of a
    /// string lookup at run time.
    /// </summary>
    public static class ReflectOn<T>
    {
        public static MethodInfo GetMethod(Expression<Action<T>> expression)
        {
            return ((MethodCallExpression)expression.Body).Method;
        }

        public static PropertyInfo GetProperty<TProperty>(Expression<Func<T, TProperty>> expression)
        {
            return (PropertyInfo)((MemberExpression)expression.Body).Member;
        }
    }
}
