using System.Diagnostics;
using System.Reflection;

namespace Veltatec.Common.Utils
{
    /// <summary>
    /// Trace messages tagged with the method they come from.
    /// </summary>
    public static class LogUtils
    {
        public static void TracerWriteLine(MethodBase method, string message)
            => Trace.WriteLine($"{method?.DeclaringType?.Name}.{method?.Name}: {message}");
    }
}
