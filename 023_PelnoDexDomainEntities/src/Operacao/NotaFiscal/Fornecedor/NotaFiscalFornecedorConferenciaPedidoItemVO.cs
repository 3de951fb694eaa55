/*
 * Maps a row that links a supplier-invoice item to a purchase order with a checked quantity, the
 * user who entered it and a timestamp that the database fills by default.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Compra;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    [Table(Name = "TbOpr_NotaFiscalFornecedorConferenciaPedidoItem",
        Description = "Tabela de Itens da Conferência de Pedidos com Notas Fiscais de Fornecedores")]
    public class NotaFiscalFornecedorConferenciaPedidoItemVO : PelnoDexEntity
    {
        #region Propriedades

        /// <summary>
        /// Generated incrementally in cConferenciaPedidoItem, and null on a freshly built object.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cConferenciaPedidoItem", Header = "Código", Description = "Código do Item da Conferência")]
        public Double? Id { get; set; }

        /// <summary>
        /// The invoice item and the purchase order are independent references, each held in its own
        /// column.
        /// </summary>
        [BelongsTo(Name = "cNotaFiscalFornecedorItem", ForeignKey = "cNotaFiscalFornecedorItem")]
        public NotaFiscalFornecedorItemVO NotaFiscalFornecedorItem { get; set; }

        [BelongsTo(Name = "cPedidoCompra", ForeignKey = "cPedidoCompra")]
        public PedidoCompraVO PedidoCompra { get; set; }

        /// <summary>
        /// Defaults to 0 when no quantity is given.
        /// </summary>
        [Column(Name = "Quantidade", Header = "Quantidade", Default = 0)]
        public Decimal Quantidade { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// IsDefaultLiteral sends GETDATE() as an expression rather than quoted text, so the
        /// server's clock supplies the time.
        /// </summary>
        [Column(Name = "DataHora", Header = "DataHora", IsOnlyDatePart = false, Default = "GETDATE()", IsDefaultLiteral = true)]
        public DateTime DataHora { get; set; }

		#endregion Propriedades

		#region Construtores
		public NotaFiscalFornecedorConferenciaPedidoItemVO()
		{
		}

		#endregion Construtores

	}
}
