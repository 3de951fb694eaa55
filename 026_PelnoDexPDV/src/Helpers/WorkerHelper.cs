/*
 * Runs one background operation at a time for the whole process and tracks it with static flags.
 * Each overload records the delegate's method name, fails if another run is active, calls onInit
 * on the calling thread, and starts the work on the thread pool. A continuation on the given
 * scheduler then clears IsRunning, calls onCompleted, and passes the finished task to
 * actionCompleted wrapped in a TaskCompletionResult. The overloads without a scheduler use the
 * caller's synchronization context, so callbacks come back to the UI thread.
 */
using Veltatec.Base.Utils;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Extensions;
using System;
using System.Reflection;
using System.Threading.Tasks;
using Veltatec.Data.Framework.Manager;

// ReSharper disable once CheckNamespace
namespace PelnoDex.PDV.Helpers
{
    public static class WorkerHelper
    {
        public static bool IsRunning { get; private set; }
        public static string ProcessName { get; private set; }

        /// <summary>
        /// Throws InvalidOperationException naming the running process, so a second start is
        /// refused rather than queued. ProcessName keeps the last name after the run ends.
        /// </summary>
        private static void SetRunning(MethodInfo method)
        {
            if (IsRunning)
                throw new InvalidOperationException($"É necessário aguardar o processo atual ({ProcessName}) ser finalizado.");

            ProcessName = method.Name;
            IsRunning = true;
        }

        public static void RunTaskContinueWith(Action action,  Action<TaskCompletionResult> actionCompleted, Action onInit, Action onCompleted)
        {
            // TaskScheduler.FromCurrentSynchronizationContext throws if the calling thread has no
            // synchronization context.
            RunTaskContinueWith(action, actionCompleted, onInit, onCompleted, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public static void RunTaskContinueWith(Action action,  Action<TaskCompletionResult> actionCompleted, Action onInit, Action onCompleted, TaskScheduler scheduler)
        {
            SetRunning(action.Method);
            // Runs before the task starts, on the caller's thread.
            onInit?.Invoke();
            Task.Run(action)
                .ContinueWith((task) =>
                {
                    try
                    {
                        // Cleared before the callbacks, so onCompleted or actionCompleted can
                        // start the next process without being refused.
                        IsRunning = false;
                        onCompleted?.Invoke();
                        // The task is handed over whether it ran to completion, faulted or was
                        // cancelled. TaskCompletionResult decides how to read it.
                        actionCompleted(TaskCompletionResult.Default(task));
                    }
                    finally
                    {
                        // Runs even if a callback throws, so the finished task is always disposed.
                        task.Dispose();
                    }
                }, scheduler).ConfigureAwait(false);
        }


        public static void RunTaskContinueWith<T>(Func<T> function, Action<TaskCompletionResult<T>> actionCompleted, Action onInit, Action onCompleted)
        {
            RunTaskContinueWith<T>(function, actionCompleted, onInit, onCompleted, TaskScheduler.FromCurrentSynchronizationContext());
        }


        public static void RunTaskContinueWith<T>(Func<T> function, Action<TaskCompletionResult<T>> actionCompleted, Action onInit, Action onCompleted, TaskScheduler scheduler)
        {
            SetRunning(function.Method);
            onInit?.Invoke();
            Task.Run(function)
                .ContinueWith((task) =>
                {
                    try
                    {
                        IsRunning = false;
                        onCompleted?.Invoke();
                        actionCompleted(TaskCompletionResult<T>.Default(task));
                    }
                    finally
                    {
                        task.Dispose();
                    }
                }, scheduler).ConfigureAwait(false);
        }

        public static void RunTaskContinueWith<T>(Func<Task<T>> function, Action<TaskCompletionResult<T>> actionCompleted, Action onInit, Action onCompleted)
        {
            RunTaskContinueWith<T>(function, actionCompleted, onInit, onCompleted, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public static void RunTaskContinueWith<T>(Func<Task<T>> function, Action<TaskCompletionResult<T>> actionCompleted, Action onInit, Action onCompleted, TaskScheduler scheduler)
        {
            SetRunning(function.Method);
            onInit?.Invoke();
            // Task.Run unwraps the Task<T>, so the continuation waits for the inner asynchronous
            // work to finish, not just for it to start.
            Task.Run(function)
                .ContinueWith((task) =>
                {
                    try
                    {
                        IsRunning = false;
                        onCompleted?.Invoke();
                        actionCompleted(TaskCompletionResult<T>.Default(task));
                    }
                    finally
                    {
                        task.Dispose();
                    }
                }, scheduler).ConfigureAwait(false);
        }
    }
}
