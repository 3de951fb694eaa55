/*
 * Awaitable event handler: returns a Task; arguments must derive from EventArgs.
 */
using System;
using System.Threading.Tasks;

namespace Veltatec.NFe.Monitor.Delegates
{
    public delegate Task AsyncEventHandler<in TEventArgs>(Object sender, TEventArgs e) where TEventArgs : EventArgs;
}
