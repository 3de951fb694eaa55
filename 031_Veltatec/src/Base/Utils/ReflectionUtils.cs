/*
 * Both overloads return the name of the method a delegate targets, which reads as written when a
 * method group is passed.
 */
using System;

namespace Veltatec.Base.Utils
{
    public static class ReflectionUtils
    {
        public static String GetFunctionName<T, T1>(Func<T, T1> func)
        {
            return func.Method.Name;
        }
        public static String GetFunctionName<T, T1>(Func<T, T1, T1> func)
        {
            return func.Method.Name;
        }
    }
}
