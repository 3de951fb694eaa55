/*
 * Captures the end state of a Task as plain values. Default builds a result from a task; the
 * extension methods copy the faulted and canceled flags, an exception and, for the generic form,
 * the task's result. CheckResult rethrows a stored fault or returns the result. A canceled task
 * gets a new TaskCanceledException. A faulted one stores the first inner exception of its
 * AggregateException, or the aggregate itself when it has none.
 */
using System;
using System.Threading.Tasks;

namespace Veltatec.Base.Utils
{
    public class TaskCompletionResult
    {
        public bool IsFaulted { get; set; }

        public bool IsCanceled { get; set; }

        public Exception Exception { get; set; }

        public static TaskCompletionResult Default(Task task)
        {
            var tcs = new TaskCompletionResult();
            tcs.SetTaskCompletionResult(task);
            return tcs;
        }
    }

    public class TaskCompletionResult<T>
    {
        public bool IsFaulted { get; set; }

        public bool IsCanceled { get; set; }

        public Exception Exception { get; set; }

        public T Result { get; set; }

        public static TaskCompletionResult<T> Default(Task<T> task)
        {
            // Result starts at default(T) and is replaced only when the task completed
            // successfully.
            var tcs = new TaskCompletionResult<T> { Result = default(T) };
            tcs.SetTaskCompletionResult(task);
            return tcs;
        }
    }

    public static class TaskCompletionExtension
    {
        public static void SetTaskCompletionResult(this TaskCompletionResult tcs, Task task)
        {
            tcs.IsFaulted = task.IsFaulted;
            tcs.IsCanceled = task.IsCanceled;

            if (task.IsCanceled)
            { 
                tcs.Exception = new TaskCanceledException(task);
            }
            else if (task.IsFaulted)
            {
                // InnerException is the first of possibly several wrapped exceptions; any others
                // are reachable only through the aggregate.
                tcs.Exception = task.Exception.InnerException ?? task.Exception;
            }
        }

        public static void SetTaskCompletionResult<T>(this TaskCompletionResult<T> tcs, Task<T> task)
        {
            tcs.IsFaulted = task.IsFaulted;
            tcs.IsCanceled = task.IsCanceled;

            if (task.IsCanceled)
            {
                tcs.Exception = new TaskCanceledException(task);
            }
            else if (task.IsFaulted)
            {
                tcs.Exception = task.Exception.InnerException ?? task.Exception;
            }

            // A task still running counts as neither faulted nor canceled. Reading Result then
            // blocks until it ends and throws if it faults, so pass a finished task.
            if (!task.IsFaulted && !task.IsCanceled)
            {
                tcs.Result = task.Result;
            }
        }

        /// <summary>
        /// Only a fault throws. A canceled result returns normally even though Exception holds a
        /// TaskCanceledException. Throwing the stored object replaces its stack trace with this
        /// point.
        /// </summary>
        public static void CheckResult(this TaskCompletionResult tcs)
        {
            if (tcs.IsFaulted)
                throw tcs.Exception;
        }

        /// <summary>
        /// Returns default(T) for a canceled task.
        /// </summary>
        public static T CheckResult<T>(this TaskCompletionResult<T> tcs)
        {
            if (tcs.IsFaulted)
                throw tcs.Exception;

            return tcs.Result;
        }
    }
}
