/*
 * Returns a delegate's method name, reduced to the text between angle brackets when it has them.
 */
using System;

namespace Veltatec.Base.Utils
{
    public static class DelegateUtils
    {
        public static string GetMethodName(this Delegate action)
        {
            var methodName = action.Method.Name.Trim();
            if (methodName.Contains("<") && methodName.Contains(">"))
            {
                var startIndex = methodName.IndexOf('<') + 1;
                var endIndex = methodName.IndexOf('>') - 1;
                // endIndex is used as a length, which works when '<' comes first: for <Run>x,
                // Substring(1, 3) gives Run.
                methodName = methodName.Substring(startIndex, endIndex).Trim();
            }

            return methodName;
        }
    }
}
