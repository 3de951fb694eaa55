/*
 * Callback for the GerarNFe Init and Error events, taking GerarNFeEventArgs.
 */
using Veltatec.NFe.Monitor.Args;

namespace Veltatec.NFe.Monitor.Delegates
{
    public delegate void GerarNFeEventHandler(GerarNFeEventArgs e);
}
