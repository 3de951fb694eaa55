/*
 * Starts a new foreground thread running the delegate and returns it without waiting.
 */
using System.Threading;

namespace Veltatec.Base.Utils
{
    public static class ThreadUtils
    {
        public static Thread Start(ThreadStart threadStart)
        {
            var thread = new Thread(threadStart);
            thread.Start();

            return thread;
        }
    }
}
