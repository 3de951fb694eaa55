namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// An order the PDV places on a table/tab: the attendance, its items and price table, whether
    /// the order is already finished (delivered) and whether the back office prints the tickets.
    /// </summary>
    public class AtendimentoMesaItemInclusao
    {
        public AtendimentoMesa AtendimentoMesa { get; set; }
        public AtendimentoMesaItem[] AtendimentoMesaItens { get; set; }
        public double TabelaPrecoId { get; set; }
        public bool IsPedidoFinalizado { get; set; }
        public bool IsGerarImpressoes { get; set; }
    }
}
