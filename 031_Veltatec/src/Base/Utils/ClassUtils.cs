/*
 * Gets the name of the member that a lambda expression refers to, for example "Name" from () =>
 * obj.Name. The public generic method unwraps the lambda body, and the private method handles
 * member accesses, method calls and unary wrappers around either. Other expression shapes yield
 * null.
 */
using System;
using System.Linq.Expressions;

namespace Veltatec.Base.Utils {
    public static class ClassUtils {
        private static string GetMemberName(Expression expression)
        {
            // Property, field
            if (expression is MemberExpression memberExpression)
                return memberExpression.Member.Name;

            // Method
            if (expression is MethodCallExpression methodCallExpression)
                return methodCallExpression.Method.Name;

            // A unary node appears when the lambda's return type forces a conversion, such as an
            // int property read through Func<object>.
            if (expression is UnaryExpression unaryExpression) {
                if (unaryExpression.Operand is MethodCallExpression methodExpression)
                    return methodExpression.Method.Name;
                // If the operand is neither a call nor a member access, this cast throws
                // InvalidCastException.
                return ((MemberExpression)unaryExpression.Operand).Member.Name;
            }

            return null;
        }

        public static string GetMemberName<T>(Expression<Func<T>> expression) {
            return expression == null ? null : GetMemberName(expression.Body);
        }
    }
}
