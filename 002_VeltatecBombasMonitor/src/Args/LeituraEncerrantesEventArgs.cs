/*
 * Event data pairing a nozzle with its totalizer reading.
 */
using System;

namespace Veltatec.Bombas.Monitor.Args
{
    public class LeituraEncerrantesEventArgs : EventArgs
    {
        public string Bico { get; set; }
        public decimal ValorEncerrante { get; set; }
    }
}
