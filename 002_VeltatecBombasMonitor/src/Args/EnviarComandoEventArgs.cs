/*
 * Event data carrying the text of a command to be sent.
 */
using System;

namespace Veltatec.Bombas.Monitor.Args
{
    public class EnviarComandoEventArgs : EventArgs
    {
        public string Comando { get; set; }
    }
}
