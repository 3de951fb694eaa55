using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Veltatec.Base.Utils
{
    /// <summary>
    /// Runs work on the thread pool. RunContinueWith hands the outcome to a continuation, which by
    /// default runs on the caller's synchronization context (the UI thread of a form), or on the
    /// current scheduler when the caller has none.
    /// </summary>
    public static class TaskUtils
    {
        /// <summary>
        /// Queues the action and returns at once; the caller never sees its failure.
        /// </summary>
        public static void StartNew(Action action)
        {
            Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Starts the asynchronous work and returns at once; the caller never sees its failure.
        /// </summary>
        public static void StartNew(Func<Task> function)
        {
            Task.Run(function);
        }

        /// <summary>
        /// Starts the asynchronous work on the thread pool without waiting for it, so its failure
        /// does not reach the caller.
        /// </summary>
        public static void Run(Func<Task> function)
        {
            Task.Run(function);
        }

        /// <summary>
        /// Runs the asynchronous work on the thread pool and blocks until it ends, so synchronous
        /// code can use an async API without a deadlock on the UI or request context. A failure is
        /// rethrown as the original exception, not wrapped in an AggregateException.
        /// </summary>
        public static T Run<T>(Func<Task<T>> function)
        {
            return Task.Run(function).GetAwaiter().GetResult();
        }

        public static void RunContinueWith(this Action @this, Action<TaskCompletionResult> continuationAction, TaskScheduler scheduler = null)
        {
            ContinueWith(Task.Run(@this), continuationAction, scheduler);
        }

        /// <summary>
        /// The continuation runs whether the action succeeded or not.
        /// </summary>
        public static void RunContinueWith(this Action @this, Action continuationAction)
        {
            ContinueWith(Task.Run(@this), _ => continuationAction(), null);
        }

        public static void RunContinueWith(this Func<Task> @this, Action<TaskCompletionResult> continuationAction, TaskScheduler scheduler = null)
        {
            ContinueWith(Task.Run(@this), continuationAction, scheduler);
        }

        /// <summary>
        /// The continuation runs whether the work succeeded or not.
        /// </summary>
        public static void RunContinueWith(this Func<Task> @this, Action continuationAction)
        {
            ContinueWith(Task.Run(@this), _ => continuationAction(), null);
        }

        public static void RunContinueWith<T>(this Func<Task<T>> @this, Action<TaskCompletionResult<T>> continuationAction, TaskScheduler scheduler = null)
        {
            ContinueWith(Task.Run(@this), continuationAction, scheduler);
        }

        /// <summary>
        /// For synchronous work with a result. Its priority is lowered so that an async lambda,
        /// which also fits Func&lt;T&gt; with T as a Task, binds to the overloads above.
        /// </summary>
        [OverloadResolutionPriority(-1)]
        public static void RunContinueWith<T>(this Func<T> @this, Action<TaskCompletionResult<T>> continuationAction, TaskScheduler scheduler = null)
        {
            ContinueWith(Task.Run(@this), continuationAction, scheduler);
        }

        private static void ContinueWith(Task task, Action<TaskCompletionResult> continuationAction, TaskScheduler scheduler)
        {
            task.ContinueWith(t => continuationAction(TaskCompletionResult.Default(t)), CancellationToken.None, TaskContinuationOptions.None, GetScheduler(scheduler));
        }

        private static void ContinueWith<T>(Task<T> task, Action<TaskCompletionResult<T>> continuationAction, TaskScheduler scheduler)
        {
            task.ContinueWith(t => continuationAction(TaskCompletionResult<T>.Default(t)), CancellationToken.None, TaskContinuationOptions.None, GetScheduler(scheduler));
        }

        private static TaskScheduler GetScheduler(TaskScheduler scheduler)
        {
            if (scheduler != null)
                return scheduler;

            return SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Current;
        }
    }
}
