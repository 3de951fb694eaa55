using System.Collections.Generic;

namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// Items the PDV moves from a table/tab attendance to another tab (a new attendance when no
    /// destination tab is given).
    /// </summary>
    public class AtendimentoMesaTransferencia
    {
        public double? ComandaDestinoId { get; set; }
        public AtendimentoMesa AtendimentoMesa { get; set; }
        public IList<AtendimentoMesaItem> AtendimentoMesaItens { get; set; }
    }
}
