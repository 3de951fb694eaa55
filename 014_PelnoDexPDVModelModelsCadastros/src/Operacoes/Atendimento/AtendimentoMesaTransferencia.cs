using System.Collections.Generic;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// Items of an attendance moved to another tab (a new one when no destination is given).
    /// </summary>
    public class AtendimentoMesaTransferencia : Entity
    {
        public double? ComandaDestinoId { get; set; }
        public AtendimentoMesa AtendimentoMesa { get; set; }
        public IList<AtendimentoMesaItem> AtendimentoMesaItens { get; set; }
    }
}
