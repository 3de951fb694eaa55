/*
 * Runs an asynchronous handler on the thread pool and delivers its typed result to a completion
 * callback on a chosen scheduler. The handler receives the TaskWorker as sender and a fresh
 * RunEventArgs. It can finish by returning, by setting Result, or by letting Complete or Cancel
 * resolve the args' completion source. Run resets the worker's state and replaces its token source
 * and args for the newest run, so Cancel and Complete always act on that run. The value delivered
 * is State when Complete(state) set it, otherwise args.Result, cast to T.
 */
using Veltatec.Base;
using Veltatec.Base.Utils;
using System;
using System.Threading;
using System.Threading.Tasks;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Extensions;

// ReSharper disable once CheckNamespace
namespace PelnoDex.PDV.Helpers
{
    internal class RunEventArgs : EventArgs
    {
        /// <summary>
        /// Shared instance, so its completion source can be resolved only once across all users.
        /// </summary>
        public static readonly RunEventArgs Empty = new RunEventArgs();

        public object Result { get; set; }

        /// <summary>
        /// Completed by the worker's Complete (with its state) or cancelled by its Cancel, for
        /// handlers that wait on it instead of polling.
        /// </summary>
        public TaskCompletionSource<object> CompletionSource { get; } = new TaskCompletionSource<object>();
    }

    internal static class TaskCompletionSourceExtension
    {
        /// <summary>
        /// Runs the action once the source's task ends, whatever the outcome.
        /// </summary>
        public static void RegisterTaskCompleteResult<T>(this TaskCompletionSource<T> tcs, Action<object, TaskCompletionResult> action)
        {
            // The source itself is passed as sender, and the callback runs whether the task
            // completed, faulted or was cancelled.
            tcs.Task.ContinueWith(task => action(tcs, TaskCompletionResult.Default(task)));
        }
    }

    internal class TaskWorker
    {
        public string ProcessName { get; private set; }
        public bool IsRunning { get; private set; }
        public bool IsCompletionRequested { get; private set; }

        private object State { get; set; }

        private CancellationTokenSource cTokenSource;

        private RunEventArgs runArgs;


        public bool IsCancellationRequested
        {
            get
            {
                // False before the first run and after the latest run's continuation has cleared
                // the source.
                if (cTokenSource is null)
                    return false;

                return cTokenSource.Token.IsCancellationRequested;
            }
        }

        /// <summary>
        /// Does nothing when idle or already cancelled. The token stops only a run not yet started,
        /// or a handler that checks it. TrySetCanceled releases handlers that wait on the
        /// completion source.
        /// </summary>
        public void Cancel()
        {
            if (cTokenSource is null)
                return;

            if (cTokenSource.IsCancellationRequested)
                return;

            cTokenSource.Cancel();
            runArgs?.CompletionSource.TrySetCanceled();
        }

        public void Complete()
        {
            // Clearing State makes Run fall back to args.Result. TrySetResult is ignored if the
            // source already ended.
            State = null;
            IsCompletionRequested = true;
            runArgs?.CompletionSource.TrySetResult(null);
        }

        public void Complete(object state)
        {
            // Null is refused because a null State means "no state" when Run picks the result.
            State = state ?? throw new ArgumentNullException(nameof(state));
            IsCompletionRequested = true;
            runArgs?.CompletionSource.TrySetResult(state);
        }

        /// <summary>
        /// Lets a handler's loop end by throwing OperationCanceledException once Cancel has been
        /// called.
        /// </summary>
        public void ThrowIfCancellationRequested()
        {
            if (cTokenSource is null)
                return;

            if (cTokenSource.IsCancellationRequested)
                cTokenSource.Token.ThrowIfCancellationRequested();
        }

        public void Run<T>(RunEventHandler asyncEventHandler, Action<TaskCompletionResult<T>> actionCompleted)
        {
            Run(asyncEventHandler, actionCompleted, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public void Run<T>(RunEventHandler asyncEventHandler, Action<TaskCompletionResult<T>> actionCompleted, TaskScheduler scheduler)
        {
            Run(null, asyncEventHandler, actionCompleted, scheduler);
        }

        /// <summary>
        /// For a handler that only sets up the wait: the run lasts until Complete or Cancel ends
        /// the args' completion source.
        /// </summary>
        public void Run<T>(string processName, Action<object, RunEventArgs> eventHandler, Action<TaskCompletionResult<T>> actionCompleted, TaskScheduler scheduler)
        {
            Run(processName, (sender, e) =>
            {
                eventHandler(sender, e);
                return e.CompletionSource.Task;
            }, actionCompleted, scheduler);
        }

        /// <summary>
        /// Nothing checks whether an earlier run is still active. A new call just replaces the
        /// token source and args that Cancel and Complete target.
        /// </summary>
        public void Run<T>(string processName, RunEventHandler asyncEventHandler, Action<TaskCompletionResult<T>> actionCompleted, TaskScheduler scheduler)
        {
            IsRunning = true;
            ProcessName = processName;
            State = null;
            IsCompletionRequested = false;

            cTokenSource = new CancellationTokenSource();
            // Captured so the continuation can tell whether it still belongs to the newest run.
            CancellationTokenSource runTokenSource = cTokenSource;
            RunEventArgs args = runArgs = new RunEventArgs();

            Task.Run(async () =>
            {
                await asyncEventHandler.Invoke(this, args);
                // State wins over args.Result. For example, Complete("ok") with T string yields
                // "ok" even if Result was set. A wrong type, or no value when T is a value type,
                // faults the task through the cast.
                if (State != null)
                {
                    return (T)State;
                }
                return (T)args.Result;
            }, cTokenSource.Token)
                .ContinueWith((pTask) =>
                {
                    try
                    {
                        // An older run finishing late leaves IsRunning and the token source of a
                        // newer run untouched.
                        if (ReferenceEquals(cTokenSource, runTokenSource))
                            IsRunning = false;
                        actionCompleted(TaskCompletionResult<T>.Default(pTask));
                    }
                    finally
                    {
                        pTask.Dispose();
                        if (ReferenceEquals(cTokenSource, runTokenSource))
                            cTokenSource = null;
                        // Each run disposes its own source, even when it is no longer the current
                        // one.
                        runTokenSource.Dispose();
                    }
                }, scheduler);
        }
    }
}
