/*
 * Reads the view VwOpr_NotaFiscalFornecedorConferenciaPedidoItem, which has all the columns
 * inherited from NotaFiscalFornecedorItemVO plus a checked quantity.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Compra;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    /// <summary>
    /// IsView marks the mapping as read from a view whose SQL text is loaded from the named
    /// resource.
    /// </summary>
    [Table(Name = "VwOpr_NotaFiscalFornecedorConferenciaPedidoItem",
        Description = "View de Itens da Conferência de Pedidos com Notas Fiscais de Fornecedores",
        IsView = true, Resource="View.VwOpr_NotaFiscalFornecedorConferenciaPedidoItem.sql")]
    public class NotaFiscalFornecedorConferenciaPedidoItemVW : NotaFiscalFornecedorItemVO
    {
        /// <summary>
        /// Column exposed by the view only, defaulting to 0.
        /// </summary>
        [Column(Name = "QuantidadeConferida", Header = "QuantidadeConferida", Default = 0)]
        public Decimal QuantidadeConferida { get; set; }
    }
}
