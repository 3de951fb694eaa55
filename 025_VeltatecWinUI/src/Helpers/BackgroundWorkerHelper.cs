/*
 * Runs caller work on a thread-pool task while a loader form covers the owner window. The blocking
 * calls keep the UI thread processing messages until that work ends. BackgroundWorkerHelper
 * creates one BackgroundWorkerProcess per call, can hand out its ShowMessage so the caller can
 * change the loader text mid-run, and disposes it afterwards. The blocking RunTask paths show the
 * loader, open a modal MaskedDialog, start the work from its Shown event, and close the dialog
 * from a UI-thread continuation, which hides the loader. CheckResult then reads the outcome. The
 * RunTaskContinueWith paths return at once and report through a callback.
 */
#region

using Veltatec.Base.Utils;
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

#endregion

namespace Veltatec.Win.UI.Helpers
{
    /// <summary>
    /// Each overload builds its own BackgroundWorkerProcess for a single run, so the process and
    /// the loader form it creates are never shared between calls.
    /// </summary>
    public static class BackgroundWorkerHelper
    {
        /// <summary>
        /// Blocks until act has finished on a worker thread, behind a modal mask with a wait cursor
        /// but without any loader form or message.
        /// </summary>
        public static void RunTaskWithoutLoader(IWin32Window owner, Action act)
        {
            using var process = new BackgroundWorkerProcess();
            process.RunTaskWithoutLoader(owner, act);
        }

        public static T RunTaskWithoutLoader<T>(IWin32Window owner, Func<T> function)
        {
            using var process = new BackgroundWorkerProcess();
            return process.RunTaskWithoutLoader(owner, function);
        }

        public static void RunTask(IWin32Window owner, string msg, Action action, double opacity = 0.5)
        {
            using var process = new BackgroundWorkerProcess();
            process.RunTask(owner, msg, action, opacity);
        }

        /// <summary>
        /// showMessage is assigned before the run starts, so the caller's work can call it to
        /// replace the loader text. It targets this call's process, which is disposed when the
        /// method returns.
        /// </summary>
        public static void RunTask(IWin32Window owner, string msg, Action action, double opacity, ref Action<string> showMessage)
        {
            using var process = new BackgroundWorkerProcess();

            showMessage = process.ShowMessage;

            process.RunTask(owner, msg, action, opacity);
        }

        public static void RunTask(IWin32Window owner, string msg, Func<Task> function, double opacity)
        {
            using var process = new BackgroundWorkerProcess();
            process.RunTask(owner, msg, function, opacity);
        }

        public static void RunTask(IWin32Window owner, string msg, Func<Task> function, double opacity, ref Action<string> showMessage)
        {
            using var process = new BackgroundWorkerProcess();

            showMessage = process.ShowMessage;

            process.RunTask(owner, msg, function, opacity);
        }

        public static T RunTask<T>(IWin32Window owner, string msg, Func<T> function, double opacity = 0.5)
        {
            using var process = new BackgroundWorkerProcess();
            return process.RunTask(owner, msg, function, opacity);
        }

        /// <summary>
        /// Supplies the same 0.5 opacity that the optional parameter of the plain overloads uses.
        /// </summary>
        public static void RunTask(IWin32Window owner, string msg, Action action, ref Action<string> showMessage)
            => RunTask(owner, msg, action, 0.5, ref showMessage);

        public static T RunTask<T>(IWin32Window owner, string msg, Func<T> function, ref Action<string> showMessage)
            => RunTask(owner, msg, function, 0.5, ref showMessage);

        public static T RunTask<T>(IWin32Window owner, string msg, Func<T> function, double opacity, ref Action<string> showMessage)
        {
            using var process = new BackgroundWorkerProcess();

            showMessage = process.ShowMessage;

            return process.RunTask(owner, msg, function, opacity);
        }

        public static T RunTask<T>(IWin32Window owner, string msg, Func<Task<T>> function, double opacity)
        {
            using var process = new BackgroundWorkerProcess();
            return process.RunTask(owner, msg, function, opacity);
        }

        public static T RunTask<T>(IWin32Window owner, string msg, Func<Task<T>> function, double opacity, ref Action<string> showMessage)
        {
            using var process = new BackgroundWorkerProcess();

            showMessage = process.ShowMessage;

            return process.RunTask(owner, msg, function, opacity);
        }

        /// <summary>
        /// The same token goes to function and to Task.Run; if it is already cancelled, function
        /// never runs and the continuation sees a cancelled task.
        /// </summary>
        public static void RunTask(IWin32Window owner, string msg, Func<CancellationToken, Task> function, double opacity, CancellationToken cancellationToken = default)
        {
            using var process = new BackgroundWorkerProcess();
            process.RunTask(owner, msg, function, opacity, cancellationToken);
        }

        public static T RunTask<T>(IWin32Window owner, string msg, Func<CancellationToken, Task<T>> function, double opacity, CancellationToken cancellationToken = default)
        {
            using var process = new BackgroundWorkerProcess();
            return process.RunTask(owner, msg, function, opacity, cancellationToken);
        }

        /// <summary>
        /// Returns right away. The process is disposed once actionCompleted has run.
        /// </summary>
        public static void RunTaskContinueWith(IWin32Window owner, string msg, Action action, Action<TaskCompletionResult> actionCompleted)
        {
            // A using block cannot be used because the method returns before the work ends. The
            // finally in the wrapper disposes the process even when actionCompleted throws; that
            // exception is then caught and written to debug output by the process.
            var process = new BackgroundWorkerProcess();
            process.RunTaskContinueWith(owner, msg, action, r => { try { actionCompleted(r); } finally { process.Dispose(); } });
        }

        public static void RunTaskContinueWith<T>(IWin32Window owner, string msg, Func<T> function, Action<TaskCompletionResult<T>> actionCompleted)
        {
            var process = new BackgroundWorkerProcess();
            process.RunTaskContinueWith(owner, msg, function, r => { try { actionCompleted(r); } finally { process.Dispose(); } });
        }

        public static void RunTaskContinueWith<T>(IWin32Window owner, string msg, Func<Task<T>> function, Action<TaskCompletionResult<T>> actionCompleted)
        {
            var process = new BackgroundWorkerProcess();
            process.RunTaskContinueWith(owner, msg, function, r => { try { actionCompleted(r); } finally { process.Dispose(); } });
        }
    }

    /// <summary>
    /// Holds at most one FrmLoader at a time. GetFrmLoader creates it on demand, and HideLoader or
    /// Dispose tears it down.
    /// </summary>
    class BackgroundWorkerProcess : IDisposable
    {
        /// <summary>
        /// _lock serialises GetFrmLoader so two callers, such as the UI thread and a worker calling
        /// ShowMessage, cannot each create a loader. disposed turns repeated Dispose calls into
        /// no-ops.
        /// </summary>
        readonly object _lock = new object(); bool disposed;
        FrmLoader _frmLoader = null;

        /// <summary>
        /// The finalizer passes false, so it only sets the flag and never touches the loader form.
        /// </summary>
        ~BackgroundWorkerProcess()
        {
            Dispose(false);
        }

        /// <summary>
        /// Same flow as RunTask but through ShowDialogWithoutLoader, so no FrmLoader is created.
        /// HideLoader on closing then only brings the owner to front and resets its cursor.
        /// </summary>
        internal void RunTaskWithoutLoader(IWin32Window owner, Action act)
        {
            var tcs = new TaskCompletionResult();
            var pOwner = GetOwner(owner);

            // ShowDialogWithoutLoader blocks in a modal loop. The continuation below closes the
            // dialog, which ends that loop.
            ShowDialogWithoutLoader(pOwner, (dialog) =>
            {
                // FromCurrentSynchronizationContext is evaluated inside the Shown handler, on the
                // UI thread, so the continuation also runs there, where closing the form is
                // allowed.
                Task.Run(act).ContinueWith(task =>
                {
                    try
                    {
                        dialog.Close();
                        tcs.SetTaskCompletionResult(task);
                    }
                    catch (Exception ex)
                    {
                        // If closing or recording fails, that exception is recorded as a faulted
                        // task in place of the work's own outcome.
                        tcs.SetTaskCompletionResult(Task.FromException(ex));
                    }
                    finally
                    {
                        task.Dispose();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            });

            // Reached only after the modal dialog has closed, by which point the continuation has
            // set tcs.
            tcs.CheckResult();
        }

        /// <summary>
        /// Generic twin of the method above; the value produced by function is returned through
        /// CheckResult.
        /// </summary>
        internal T RunTaskWithoutLoader<T>(IWin32Window owner, Func<T> function)
        {
            var tcs = new TaskCompletionResult<T>();
            var pOwner = GetOwner(owner);

            ShowDialogWithoutLoader(pOwner, (dialog) =>
            {
                Task.Run(function).ContinueWith(task =>
                {
                    try
                    {
                        dialog.Close();
                        tcs.SetTaskCompletionResult(task);
                    }
                    catch (Exception ex)
                    {
                        tcs.SetTaskCompletionResult(Task.FromException<T>(ex));
                    }
                    finally
                    {
                        task.Dispose();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            });

            return tcs.CheckResult();

        }

        /// <summary>
        /// Shows a modal MaskedDialog over owner and hands it to action once it is visible.
        /// ShowDialog blocks here until the work's continuation closes it.
        /// </summary>
        void ShowDialogWithoutLoader(Form owner, Action<Form> action)
        {
            using var dlg = new MaskedDialog(owner, 0.01)
            {
                Cursor = Cursors.WaitCursor
            };

            // Starting the work from Shown, rather than before ShowDialog, means the dialog is
            // already open when the continuation calls Close on it.
            dlg.Shown += (objSender, eShown) => action((Form)objSender);

            // Every close goes through HideLoader, so the owner's focus and cursor are restored
            // even on the failure path.
            dlg.FormClosing += (objClosing, eClosing) =>
            {
                HideLoader(owner);
            };

            dlg.ShowDialog(owner);
        }

        /// <summary>
        /// Blocks the caller while the loader is shown and action runs on the thread pool.
        /// Meanwhile the modal loop keeps the UI responsive.
        /// </summary>
        internal void RunTask(IWin32Window owner, string msg, Action action, double opacity)
        {
            var tcs = new TaskCompletionResult();
            var pOwner = GetOwner(owner);

            ShowDialog(pOwner, msg, opacity, (dialog) =>
            {
                Task.Run(action).ContinueWith(task =>
                {
                    try
                    {
                        dialog.Close();
                        tcs.SetTaskCompletionResult(task);
                    }
                    catch (Exception ex)
                    {
                        tcs.SetTaskCompletionResult(Task.FromException(ex));
                    }
                    finally
                    {
                        task.Dispose();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            });

            tcs.CheckResult();
        }

        internal void RunTask(IWin32Window owner, string msg, Func<Task> function, double opacity)
        {
            var tcs = new TaskCompletionResult();
            var pOwner = GetOwner(owner);

            ShowDialog(pOwner, msg, opacity, (dialog) =>
            {
                // Task.Run unwraps the Task returned by function. The continuation therefore fires
                // when the asynchronous work completes, not when it first awaits.
                Task.Run(function).ContinueWith(task =>
                {
                    try
                    {
                        dialog.Close();
                        tcs.SetTaskCompletionResult(task);
                    }
                    catch (Exception ex)
                    {
                        tcs.SetTaskCompletionResult(Task.FromException(ex));
                    }
                    finally
                    {
                        task.Dispose();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            });

            tcs.CheckResult();
        }

        internal T RunTask<T>(IWin32Window owner, string msg, Func<T> function, double opacity)
        {
            var tcs = new TaskCompletionResult<T>();
            var pOwner = GetOwner(owner);

            ShowDialog(pOwner, msg, opacity, (dialog) =>
            {
                Task.Run(function).ContinueWith(task =>
                {
                    try
                    {
                        dialog.Close();
                        tcs.SetTaskCompletionResult(task);
                    }
                    catch (Exception ex)
                    {
                        tcs.SetTaskCompletionResult(Task.FromException<T>(ex));
                    }
                    finally
                    {
                        task.Dispose();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            });

            return tcs.CheckResult();
        }

        internal T RunTask<T>(IWin32Window owner, string msg, Func<Task<T>> function, double opacity)
        {
            var tcs = new TaskCompletionResult<T>();
            var pOwner = GetOwner(owner);

            ShowDialog(pOwner, msg, opacity, (dialog) =>
            {
                // As above, Task.Run unwraps the Task<T>, so the continuation sees the final value
                // or fault of the asynchronous work.
                Task.Run(function).ContinueWith(task =>
                {
                    try
                    {
                        dialog.Close();
                        tcs.SetTaskCompletionResult(task);
                    }
                    catch (Exception ex)
                    {
                        tcs.SetTaskCompletionResult(Task.FromException<T>(ex));
                    }
                    finally
                    {
                        task.Dispose();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            });

            return tcs.CheckResult();
        }

        internal void RunTask(IWin32Window owner, string msg, Func<CancellationToken, Task> function, double opacity, CancellationToken cancellationToken = default)
        {
            var tcs = new TaskCompletionResult();
            var pOwner = GetOwner(owner);

            ShowDialog(pOwner, msg, opacity, (dialog) =>
            {
                // If the token is cancelled before the task starts, Task.Run skips function
                // entirely. The continuation still runs, closes the dialog and records the
                // cancelled task.
                Task.Run(() => function(cancellationToken), cancellationToken).ContinueWith(task =>
                {
                    try
                    {
                        dialog.Close();
                        tcs.SetTaskCompletionResult(task);
                    }
                    catch (Exception ex)
                    {
                        tcs.SetTaskCompletionResult(Task.FromException(ex));
                    }
                    finally
                    {
                        task.Dispose();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            });

            tcs.CheckResult();
        }

        internal T RunTask<T>(IWin32Window owner, string msg, Func<CancellationToken, Task<T>> function, double opacity, CancellationToken cancellationToken = default)
        {
            var tcs = new TaskCompletionResult<T>();
            var pOwner = GetOwner(owner);

            ShowDialog(pOwner, msg, opacity, (dialog) =>
            {
                Task.Run(() => function(cancellationToken), cancellationToken).ContinueWith(task =>
                {
                    try
                    {
                        dialog.Close();
                        tcs.SetTaskCompletionResult(task);
                    }
                    catch (Exception ex)
                    {
                        tcs.SetTaskCompletionResult(Task.FromException<T>(ex));
                    }
                    finally
                    {
                        task.Dispose();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            });

            return tcs.CheckResult();
        }

        /// <summary>
        /// Non-blocking: shows the loader and returns. The outcome is delivered to actionCompleted
        /// on the UI thread, after the loader has been hidden.
        /// </summary>
        internal void RunTaskContinueWith(IWin32Window owner, string msg, Action action, Action<TaskCompletionResult> actionCompleted)
        {
            var pOwner = GetOwner(owner);

            Show(pOwner, msg, () =>
            {
                Task.Run(action).ContinueWith(task =>
                {
                    try
                    {
                        // The loader is hidden before actionCompleted runs, so the callback runs
                        // with the owner already brought to front and its cursor reset.
                        HideLoader(pOwner);
                        actionCompleted(TaskCompletionResult.Default(task));
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from HideLoader or actionCompleted stop here and go only to
                        // debug output; nothing rethrows them, since the caller has already
                        // returned.
                        System.Diagnostics.Debug.WriteLine($"Unhandled exception in continuation: {ex}");
                    }
                    finally
                    {
                        task.Dispose();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            });
        }

        internal void RunTaskContinueWith<T>(IWin32Window owner, string msg, Func<T> function, Action<TaskCompletionResult<T>> actionCompleted)
        {
            var pOwner = GetOwner(owner);

            Show(pOwner, msg, () =>
            {
                Task.Run(function).ContinueWith(task =>
                {
                    try
                    {
                        HideLoader(pOwner);
                        actionCompleted(TaskCompletionResult<T>.Default(task));
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine($"Unhandled exception in continuation: {ex}");
                    }
                    finally
                    {
                        task.Dispose();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            });
        }

        internal void RunTaskContinueWith<T>(IWin32Window owner, string msg, Func<Task<T>> function, Action<TaskCompletionResult<T>> actionCompleted)
        {
            var pOwner = GetOwner(owner);

            Show(pOwner, msg, () =>
            {
                Task.Run(function).ContinueWith(task =>
                {
                    try
                    {
                        HideLoader(pOwner);
                        actionCompleted(TaskCompletionResult<T>.Default(task));
                    }
                    catch (Exception ex)
                    {
                       System.Diagnostics.Debug.WriteLine($"Unhandled exception in continuation: {ex}");
                    }
                    finally
                    {
                        task.Dispose();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            });
        }

        /// <summary>
        /// Non-modal counterpart of ShowDialog. It opens no MaskedDialog, starts the work from the
        /// loader's own Shown event, and returns after processing pending messages.
        /// </summary>
        void Show(Form owner, string msg, Action actionTask)
        {
            var loader = GetFrmLoader();

            // This is the loader form's own Opacity. The masked-dialog opacity passed through the
            // static ShowLoader overload is 0.
            loader.Opacity = 0.7;

            // Subscribed before ShowLoader, so the handler is in place when the form is first
            // shown.
            loader.Shown += (objSender, eShown) => actionTask();

            ShowLoader(loader, owner, msg);
            // DoEvents processes queued window messages so the loader can paint before this method
            // returns.
            Application.DoEvents();
        }

        /// <summary>
        /// The loader is shown first, then the modal dialog. The dialog's FormClosing hides the
        /// loader, so both come down when the work's continuation closes the dialog.
        /// </summary>
        void ShowDialog(Form owner, string msg, double opacity, Action<Form> action)
        {
            ShowLoader(owner, msg, opacity);
            // WinForms does not dispose a form shown with ShowDialog when it closes, so the using
            // block disposes it once the modal loop ends.
            using (var dlg = new MaskedDialog(owner, 0d))
            {
                dlg.Shown += (objSender, eShown) => action((Form)objSender);

                dlg.FormClosing += (objClosing, eClosing) =>
                {
                    HideLoader(owner);
                };

                dlg.ShowDialog(owner);
            }
        }

        /// <summary>
        /// Reaches callers through the ref showMessage parameters. If no loader exists, or
        /// HideLoader has disposed it, GetFrmLoader creates a new one to hold the message.
        /// </summary>
        internal void ShowMessage(string msg)
        {
            var loader = GetFrmLoader();
            loader.ShowMessage(msg);
            loader.CenterForm();
        }

        internal void ShowLoader(Form owner, string msg, double opacity)
        {
            ShowLoader(GetFrmLoader(), owner, msg, opacity);
        }

        internal static void ShowLoader(FrmLoader frmLoader, Form owner, string msg)
        {
            ShowLoader(frmLoader, owner, msg, 0);
        }

        /// <summary>
        /// Font and message are set before ShowMaskedDialog, so the loader appears with its final
        /// font and text.
        /// </summary>
        internal static void ShowLoader(FrmLoader frmLoader, Form owner, string msg, double opacity)
        {
            // Only the font family comes from the owner and the size stays the loader's; for
            // example, an owner in Segoe UI 9pt and a loader at 12pt give Segoe UI 12pt.
            frmLoader.Font = new Font(owner.Font.Name, frmLoader.Font.Size);
            frmLoader.ShowMessage(msg);
            frmLoader.ShowMaskedDialog(owner, opacity);
        }

        /// <summary>
        /// Each step has its own try, so a failure while closing the loader still lets the owner be
        /// brought to front and its cursor reset. With no loader, only the owner steps run.
        /// </summary>
        internal void HideLoader(Form owner)
        {
            try
            {
                if (_frmLoader != null)
                {
                    _frmLoader.CloseMaskedDialog();
                    _frmLoader.Close();
                    _frmLoader.Dispose();
                    // Clearing the field makes GetFrmLoader build a new loader on its next call.
                    _frmLoader = null;
                }
            }
            catch 
            {
                // ignored
            }

            try
            {
                owner?.BringToFront();
            }
            catch 
            {
                // ignored
            }

            try
            {
                if(owner != null)
                    owner.Cursor = Cursors.Default;
            }
            catch 
            {
                // ignored
            }
        }

        internal static Form GetOwner(IWin32Window owner)
        {
            // A control's owner is its form; otherwise falls back to the first open form. This
            // throws if no form is open.
            return owner is Form form ? form : (owner as Control)?.FindForm() ?? Application.OpenForms[0];
        }

        /// <summary>
        /// Returns the current loader, or a new one when the field is null or the form is disposed.
        /// For example, after HideLoader the next call creates a fresh FrmLoader.
        /// </summary>
        internal FrmLoader GetFrmLoader()
        {
            lock (_lock)
            {
                if (_frmLoader?.IsDisposed ?? true)
                    _frmLoader = null;

                return _frmLoader ?? (_frmLoader = new FrmLoader());
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// disposing is false only from the finalizer, and the loader form is touched only when it
        /// is true. The field is not cleared, but GetFrmLoader treats a disposed loader as absent.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    _frmLoader?.Dispose();
                }
                disposed = true;
            }
        }
    }
}
