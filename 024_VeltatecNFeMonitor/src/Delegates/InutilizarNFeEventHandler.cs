/*
 * Callback for the InutilizarNFe events, typed to InutilizarNFeEventArgs.
 */
using Veltatec.NFe.Monitor.Args;

namespace Veltatec.NFe.Monitor.Delegates
{
    public delegate void InutilizarNFeEventHandler(InutilizarNFeEventArgs e);
}
