/*
 * Event data for a failed command reply: the exception, error text and method name.
 */
using System;

namespace Veltatec.Bombas.Monitor.Args
{
    public class ErroRespostaComandoEventArgs : EventArgs
    {
        public Exception Exception { get; set; }
        public string Erro { get; set; }
        public string Metodo { get; set; }
    }
}
