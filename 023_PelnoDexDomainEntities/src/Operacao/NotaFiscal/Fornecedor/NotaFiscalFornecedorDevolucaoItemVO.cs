/*
 * Maps one returned item of a supplier-invoice return. A row holds its return and invoice item,
 * the quantity, net unit and total values, the item's key as text, and the user and time of the
 * last change. DefaultText shows the product description, reached through the invoice item.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    [Table(Name = "TbOpr_NotaFiscalFornecedorDevolucaoItem", 
        Description = "Tabela de Items de Devolução de Notas Fiscais de Fornecedores")]
    public class NotaFiscalFornecedorDevolucaoItemVO : PelnoDexEntity
    {
        /// <summary>
        /// Outside code cannot assign the key because the setter is protected. The value comes from
        /// the incremental column.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cDevolucaoItem", Header = "Código", Description = "Código de Devolução de Item")]
        public Double? Id { get; protected set; }

        /// <summary>
        /// Links to the return header through cOperacao.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public NotaFiscalFornecedorDevolucaoVO NotaFiscalFornecedorDevolucao { get; set; }

        [BelongsTo(Name = "cNotaFiscalFornecedorItem", ForeignKey = "cNotaFiscalFornecedorItem")]
        public NotaFiscalFornecedorItemVO NotaFiscalFornecedorItem { get; set; }

        /// <summary>
        /// Precision 15 and scale 4 allow 11 digits before the point and 4 after, so 12.5 is kept
        /// as 12.5000.
        /// </summary>
        [Column(Name = "Quantidade", Header = "Quantidade", Precision = 15, Scale = 4)]
        public Decimal Quantidade { get; set; }

        /// <summary>
        /// Holds the invoice item's key as text, alongside the NotaFiscalFornecedorItem reference.
        /// </summary>
        [Column(Name = "NotaFiscalFornecedorItemPrimaryKey")]
        public String NotaFiscalFornecedorItemPrimaryKey { get; set; }

        [Column(Name = "ValorUnitarioLiquido")]
        public Decimal ValorUnitarioLiquido { get; set; }

        [Column(Name = "ValorTotalLiquido")]
        public Decimal ValorTotalLiquido { get; set; }

        /// <summary>
        /// Last-change user, which may be null.
        /// </summary>
        [BelongsTo(Name = "cUsuarioUltimaAlteracao", ForeignKey = "cUsuario", Description = "Código do Usuario", IsNullable = true)]
        public UsuarioVO UsuarioUltimaAlteracao { get; set; }

        [Column(Name = "DataUltimaAlteracao", Header = "Data Alteração",
            Description = "Descrição da Última Alteração", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime DataUltimaAlteracao { get; set; }

        /// <summary>
        /// Walks from the item to its packaging to its product. If any of these references is null,
        /// the getter throws NullReferenceException, so they must be loaded before DefaultText is
        /// read.
        /// </summary>
        public override string DefaultText => this.NotaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Descricao;
    }
}
