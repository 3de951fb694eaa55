/*
 * Callback for authorization events; receives only event data, no sender.
 */
using Veltatec.NFe.Monitor.Args;

namespace Veltatec.NFe.Monitor.Delegates
{
    public delegate void AutorizarNFeEventHandler(AutorizarNFeEventArgs e);
}
