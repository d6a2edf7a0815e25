/*
 * Gets names from code: the member an expression body reads, so () => speed gives "speed", or the
 * method behind a delegate.
 */
using System;
using System.Linq.Expressions;


class ReflectionHelper
{
    public static string GetVariableName<T>(Expression<Func<T>> expr)
    {
        var member = (MemberExpression)expr.Body;
        return member.Member.Name;
    }

    public static string GetFunctionName<T>(Action<T> method)
    {
        return method.Method.Name;
    }
    internal static string GetFunctionName(Action method)
    {
        return method.Method.Name;
    }
}
