using System;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// The attendance (table, tab or fast-food sale) an order is placed on, as the PDV sends it to
    /// the back office.
    /// </summary>
    public class AtendimentoMesa : Entity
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
