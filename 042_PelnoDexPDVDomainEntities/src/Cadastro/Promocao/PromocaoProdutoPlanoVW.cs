/*
 * Maps the VwCad_PromocaoProdutoPlano rows, which combine a promotion's date range, a product with
 * its normal and promotional prices, and a payment form. The product and the payment form are
 * attached as objects through BelongsTo on cProduto and cPlano, both with Lazy set to false,
 * rather than held as plain ids.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using System;
using System.Data;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Promocao
{
    [Table(Name = "VwCad_PromocaoProdutoPlano", Description = "Promoções")]
    public class PromocaoProdutoPlanoVW : PdvEntity
    {
        #region Propriedades

        /// <summary>
        /// Only cPromocao is marked as a key part; neither the product nor the plan belongs to it.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cPromocao")]
        public double Id { get; set; }

        [Column(Name = "DataInicial", Header = "Data Inicial", DbType = DbType.DateTime, IsOnlyDatePart = true)]
        public DateTime DataInicial { get; set; }

        [Column(Name = "DataFinal", Header = "Data Final", DbType = DbType.DateTime, IsOnlyDatePart = true)]
        public DateTime DataFinal { get; set; }

        [BelongsTo(Name = "cProduto", ForeignKey = "cProduto", Lazy = false)]
        public ProdutoVO Produto { get; set; }

        [Column(Name = "PrecoVenda", Header = "Preço Venda")]
        public decimal PrecoVenda { get; set; }

        [Column(Name = "PrecoPromocao", Header = "Preço Promoção")]
        public decimal PrecoPromocao { get; set; }

        [BelongsTo(Name = "cPlano", ForeignKey = "cPlano", Lazy = false)]
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }

        public override string DefaultText => base.DefaultText;

        #endregion
    }
}
