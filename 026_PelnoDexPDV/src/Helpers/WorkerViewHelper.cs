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
        public static readonly RunEventArgs Empty = new RunEventArgs();

        public object Result { get; set; }
    }

    /// <summary>
    /// Unlike WorkerHelper, each instance tracks only its own run and does not block a second run
    /// on the same or another instance.
    /// </summary>
    internal class TaskWorker
    {
        public string ProcessName { get; private set; }
        public bool IsRunning { get; private set; }
        public bool IsCompletionRequested { get; private set; }

        private object State { get; set; }

        private CancellationTokenSource cTokenSource;


        public bool IsCancellationRequested
        {
            get
            {
                if (cTokenSource is null)
                    return false;

                return cTokenSource.Token.IsCancellationRequested;
            }
        }

        public void Cancel()
        {
            if (cTokenSource is null)
                return;

            if (cTokenSource.IsCancellationRequested)
                return;

            cTokenSource.Cancel();
        }

        /// <summary>
        /// Clearing State makes Run fall back to args.Result.
        /// </summary>
        public void Complete()
        {
            State = null;
            IsCompletionRequested = true;
        }

        public void Complete(object state)
        {
            // Null is rejected because a null State means "use args.Result".
            State = state ?? throw new ArgumentNullException(nameof(state));
            IsCompletionRequested = true;
        }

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

        public void Run<T>(string processName, RunEventHandler asyncEventHandler, Action<TaskCompletionResult<T>> actionCompleted, TaskScheduler scheduler)
        {
            IsRunning = true;
            ProcessName = processName;

            // A new source for each run; Cancel and ThrowIfCancellationRequested act on the latest
            // run.
            cTokenSource = new CancellationTokenSource();

            // The token only prevents the task from starting. Once the handler runs, it must call
            // ThrowIfCancellationRequested itself to stop.
            Task.Run(async () =>
            {
                RunEventArgs args = new RunEventArgs();
                await asyncEventHandler.Invoke(this, args);
                // A value passed to Complete(object) wins over args.Result. Either is cast to T,
                // and a wrong type faults the task, which is then reported through
                // actionCompleted.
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
                        IsRunning = false;
                        actionCompleted(TaskCompletionResult<T>.Default(pTask));
                    }
                    finally
                    {
                        pTask.Dispose();
                        cTokenSource.Dispose();
                    }
                }, scheduler);
        }
    }
}
