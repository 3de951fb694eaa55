/*
 * Defines the regular supplier item table and a view over it. The table adds a required packaging
 * link, a non-nullable Ean mapping and an optional due date to the base columns, and the view adds
 * a sale price.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using System;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    /// <summary>
    /// In the hierarchy shown, only this class and its subclasses implement
    /// IFormacaoPrecoItemOrigem. NotaFiscalFornecedorItemNaoCadastradoVO does not.
    /// </summary>
    [Table(Name = "TbOpr_NotaFiscalFornecedorItem", Description = "Tabela de Items de Notas Fiscais de Fornecedores")]
    public class NotaFiscalFornecedorItemVO : NotaFiscalFornecedorItemBaseVO, IFormacaoPrecoItemOrigem
    {
        /// <summary>
        /// Virtual without IsNullable. The mirror subclass overrides it to allow null.
        /// </summary>
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código do Produto Embalagem")]
        public virtual ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        /// <summary>
        /// Maps Ean without IsNullable, unlike the mirror and not-registered tables.
        /// </summary>
        [Column(Name = "Ean", Header = "Ean")]
        public override string Ean { get; set; }
        [Column(Name = "DataVencimento", Header = "Vencimento", IsNullable = true)]
        public DateTime? DataVencimento { get; set; }
    }


    /// <summary>
    /// Sale price is stored with scale 4, coarser than the scale 10 of the inherited unit values.
    /// </summary>
    [Table(Name = "VwOpr_NotaFiscalFornecedorItem", Description = "View de Notas Fiscais de Fornecedor", IsView = true, Resource = "View.VwOpr_NotaFiscalFornecedorItem.sql")]
    public class NotaFiscalFornecedorItemVW : NotaFiscalFornecedorItemVO
    {
        [Column(Name = "PrecoVenda", Header = "Pr. Venda", Precision = 20, Scale = 4)]
        public decimal PrecoVenda { get; set; }
    }
}
