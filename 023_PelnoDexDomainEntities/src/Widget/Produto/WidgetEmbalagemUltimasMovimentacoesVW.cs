/*
 * Declares the VwWidget_EmbalagemUltimasMovimentacoes view. For each packaging and company it
 * gives the latest date of four kinds of event: own invoice, sale, supplier invoice and purchase
 * order.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Widget.Produto
{
    [Table(Name = @"VwWidget_EmbalagemUltimasMovimentacoes", IsView = true, Resource = "View.VwWidget_EmbalagemUltimasMovimentacoes.sql")]
    public class WidgetEmbalagemUltimasMovimentacoesVW : PelnoDexEntity
    {
        /// <summary>
        /// ProdutoEmbalagem and Empresa are both CompositeKeyPart, so the pair identifies a row.
        /// Each is a BelongsTo link resolved through the cProdutoEmbalagem or cEmpresa foreign key
        /// rather than a plain code column.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }


        /// <summary>
        /// Each of the four dates is DateTime?, so a missing event of that kind can come back as
        /// null.
        /// </summary>
        [Column(Name = "UltimaNotaFiscalPropria", Header = "UltimaNotaFiscalPropria")]
        public DateTime? UltimaNotaFiscalPropria { get; set; }

        [Column(Name = "UltimaVenda", Header = "UltimaVenda")]
        public DateTime? UltimaVenda { get; set; }

        [Column(Name = "UltimaNotaFiscalFornecedor", Header = "UltimaNotaFiscalFornecedor")]
        public DateTime? UltimaNotaFiscalFornecedor { get; set; }

        [Column(Name = "UltimoPedidoCompra", Header = "UltimoPedidoCompra")]
        public DateTime? UltimoPedidoCompra { get; set; }
    }
}
