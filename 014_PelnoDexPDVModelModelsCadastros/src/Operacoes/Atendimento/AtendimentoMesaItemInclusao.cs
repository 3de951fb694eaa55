using System.Collections.Generic;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// An order sent to the back office: the attendance, its items and the price table; whether the
    /// order is final and whether the back office prints it.
    /// </summary>
    public class AtendimentoMesaItemInclusao : Entity
    {
        public bool IsGerarImpressoes { get; set; }
        public bool IsPedidoFinalizado { get; set; }
        public AtendimentoMesa AtendimentoMesa { get; set; }
        public IList<AtendimentoMesaItem> AtendimentoMesaItens { get; set; }
        public double TabelaPrecoId { get; set; }
    }
}
