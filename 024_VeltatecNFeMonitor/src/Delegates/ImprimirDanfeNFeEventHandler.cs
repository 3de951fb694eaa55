/*
 * Callback for DANFE printing events, typed to ImprimirDanfeNFeEventArgs, not its base.
 */
using Veltatec.NFe.Monitor.Args;

namespace Veltatec.NFe.Monitor.Delegates
{
    public delegate void ImprimirDanfeNFeEventHandler(ImprimirDanfeNFeEventArgs e);
}
