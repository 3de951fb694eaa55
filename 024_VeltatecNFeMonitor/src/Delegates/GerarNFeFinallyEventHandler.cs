/*
 * Same shape as GerarNFeEventHandler; IIntegrator uses it for GerarNFeSucess.
 */
using Veltatec.NFe.Monitor.Args;

namespace Veltatec.NFe.Monitor.Delegates
{
    public delegate void GerarNFeFinallyEventHandler(GerarNFeEventArgs e);
}
