using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.Financeiro
{
    /// <summary>
    /// The back office's answer to a receipt of titles sent by the PDV: the PDV's non-fiscal entry
    /// it answers and the receipt recorded in the back office.
    /// </summary>
    public class ExportarRecebimentoResult : Entity
    {
        public double? LancamentoNaoFiscalId { get; set; }
        public double? RecebimentoGestorId { get; set; }
    }
}
