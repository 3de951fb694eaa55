/*
 * Data record of one ordered item: product, price table, quantity and unit price, an optional link
 * to a main product, and a list of add-ons. No total is computed here, and
 * AtendimentoMesaItemAdicionais stays null until it is assigned.
 */
using System.Collections.Generic;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// An item ordered on an attendance, with its add-ons.
    /// </summary>
    public class AtendimentoMesaItem : Entity
    {
        public double ItemId { get; set; }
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
