using System;

namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// The table/tab attendance an order is placed on, as the PDV sends it: the back-office
    /// attendance when known, else the PDV sale that opened it (id, series, day); the tab, its
    /// location, seller, operator and service point.
    /// </summary>
    public class AtendimentoMesa
    {
        public double? AtendimentoId { get; set; }
        public double? ComandaId { get; set; }
        public double? LocalizacaoComandaId { get; set; }
        public double? VendedorId { get; set; }
        public double? OperadorId { get; set; }
        public double? PontoVendaId { get; set; }
        public double? VendaId { get; set; }
        public string NumeroSerie { get; set; }
        public DateTime? DataMovimento { get; set; }
    }
}
