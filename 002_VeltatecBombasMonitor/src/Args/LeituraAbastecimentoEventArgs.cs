/*
 * Event data for one fueling read: nozzle, time, identification and fueling number, plus unit
 * price, volume, amount to pay and totalizer, all amounts held as decimal.
 */
using System;

namespace Veltatec.Bombas.Monitor.Args
{
    public class LeituraAbastecimentoEventArgs : EventArgs
    {
        public string Bico { get; set; }
        public DateTime DataHora { get; set; }
        public string IdentificacaoId { get; set; }
        public string NumeroAbastecimento { get; set; }
        public decimal PrecoUnitario { get; set; }
        public decimal Volume { get; set; }
        public decimal TotalPagar { get; set; }
        public decimal Encerrante { get; set; }
    }
}
