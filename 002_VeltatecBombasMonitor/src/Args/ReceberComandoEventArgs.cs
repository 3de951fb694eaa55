/*
 * Event data for a command reply: the response text, its checksum, a cancelled flag and any error.
 */
using System;

namespace Veltatec.Bombas.Monitor.Args
{
    public class ReceberComandoEventArgs : EventArgs
    {
        public string Resposta { get; set; }
        public string Checksum { get; set; }
        public bool Cancelado { get; set; }
        public Exception Error { get; set; }
    }
}
