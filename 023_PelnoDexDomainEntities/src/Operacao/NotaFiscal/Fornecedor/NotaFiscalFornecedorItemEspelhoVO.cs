/*
 * Stores item lines in a separate mirror table. Each row is keyed to a mirror invoice instead of
 * the regular one, while inheriting every other item column.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    [Table(Name = "TbOpr_NotaFiscalFornecedorItemEspelho", Description = "Tabela de Espelho de Items de Notas Fiscais de Fornecedores")]
    public class NotaFiscalFornecedorItemEspelhoVO : NotaFiscalFornecedorItemVO
    {
        /// <summary>
        /// Takes the same Numero column and key-part role that the base gives NotaFiscalFornecedor,
        /// so the composite key here points at the mirror invoice.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal de Entrada")]
        public NotaFiscalFornecedorEspelhoVO NotaFiscalFornecedorEspelho { get; set; }

        /// <summary>
        /// Redeclared without attributes, while NotaFiscalFornecedorEspelho above carries the
        /// Numero mapping in this class.
        /// </summary>
        public override NotaFiscalFornecedorVO NotaFiscalFornecedor { get; set; }

        /// <summary>
        /// Same column as in NotaFiscalFornecedorItemVO but with IsNullable set, so a mirror item
        /// may lack packaging.
        /// </summary>
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código do Produto Embalagem", IsNullable = true)]
        public override ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        /// <summary>
        /// Nullable here, unlike the Ean of NotaFiscalFornecedorItemVO.
        /// </summary>
        [Column(Name = "Ean", Header = "Ean", IsNullable = true)]
        public override string Ean { get; set; }
    }
}
