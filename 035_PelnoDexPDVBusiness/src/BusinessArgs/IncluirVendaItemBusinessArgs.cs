/*
 * Describes one item to add to a sale: the product view, description, unit, price, quantity and
 * total, the discount, surcharge, freight and other expenses, and tax options. Optional references
 * tie the item to a fueling record, a delivery order item, or an originating service, item, tab,
 * seller, point of sale and table order. ToString prefers the product's DefaultText, then the
 * description, then the type name.
 */
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.ZeDelivery;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Business.BusinessArgs
{
    /// <summary>
    /// Argumentos para inclusão de um item na venda.
    /// </summary>
    public class IncluirVendaItemBusinessArgs
    {
        #region declarations
        public int? ItemId { get; set; }
        public ProdutoVW Produto { get; set; }
        public string Descricao { get; set; }
        public string Unidade { get; set; }
        public decimal Preco { get; set; }
        public decimal Quantidade { get; set; }
        public decimal PrecoTotal { get; set; }
        public decimal Desconto { get; set; }
        public decimal Acrescimo { get; set; }
        public decimal Frete { get; set; }
        public decimal OutrasDespesas { get; set; }
        /// <summary>
        /// Tax options: whether ICMS is excluded from the PIS/COFINS base, and the percentage of
        /// ICMS-ST to use.
        /// </summary>
        public bool IsExcluirIcmsDaBaseCalculoPisCofins { get; set; }
        public decimal AproveitamentoIcmsStPercentual { get; set; }
        public AbastecimentoTempVO Abastecimento { get; set; }
        public PedidoAceitoItemVO PedidoAceitoItemZe { get; set; }
        /// <summary>
        /// Nullable ids and references below stay null when the item has no such origin.
        /// </summary>
        public double? ProdutoPrincipalId { get; set; }
        public double? AtendimentoIdOrigem { get; set; }
        public int? ItemIdOrigem { get; set; }
        public ComandaVO ComandaOrigem { get; set; }
        public VendedorVO VendedorOrigem { get; set; }
        public PontoVendaVO PontoVendaOrigem { get; set; }
        public double? AtendimentoMesaPedidoIdOrigem { get; set; }
        public DateTime? DataHoraOrigem { get; set; }
        public bool IsPromocaoAtiva { get; set; }
        public string Observacao { get; set; }
        public IList<VendaItemAdicionalVO> VendaItemAdicionalList { get; set; }
        public bool IsNfce { get; set; }
        public bool IsIngresso { get; set; }
        public bool IsInsercaoManual { get; set; }
        #endregion

        public override string ToString()
        {
            // The null-conditional on Produto lets an item without a product fall back to
            // Descricao, and then to the type name.
            return this.Produto?.DefaultText ?? this.Descricao ?? base.ToString();
        }
    }
}
