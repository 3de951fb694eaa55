using System.Collections.Generic;

namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// One product of a table/tab order: package, price table, quantity and unit price, the kit's
    /// main product when it is a kit component, the note and its add-ons.
    /// </summary>
    public class AtendimentoMesaItem
    {
        public double ProdutoId { get; set; }
        public string ProdutoEan { get; set; }
        public string ProdutoDescricao { get; set; }
        public double TabelaPrecoId { get; set; }
        public decimal Quantidade { get; set; }
        public decimal PrecoUnitario { get; set; }
        public double? ProdutoPrincipalId { get; set; }
        public string Observacao { get; set; }
        public IList<AtendimentoMesaItemAdicional> AtendimentoMesaItemAdicionais { get; set; }
    }
}
