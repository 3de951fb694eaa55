/*
 * Standard EventArgs wrapper for a TaskCompletionResult, set by the constructor and replaceable
 * through its setter.
 */
using Veltatec.Base.Utils;
using System;

namespace Veltatec.NFe.Monitor.Args
{
    public class TaskCompletionEventArgs : EventArgs
    {
        public TaskCompletionResult Result { get; set; }         

        public TaskCompletionEventArgs(TaskCompletionResult result)
        {
            this.Result = result;
        }
    }
}
