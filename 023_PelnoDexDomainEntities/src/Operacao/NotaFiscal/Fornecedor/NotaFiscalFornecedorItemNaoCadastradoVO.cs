/*
 * Stores invoice items kept apart as not registered. It extends the base directly, so it has no
 * ProdutoEmbalagem or DataVencimento.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    [Table(Name = "TbOpr_NotaFiscalFornecedorItemNaoCadastrado", Description = "Tabela de Items Não Cadastrados de Notas Fiscais de Fornecedores")]
    public class NotaFiscalFornecedorItemNaoCadastradoVO : NotaFiscalFornecedorItemBaseVO
    {
        /// <summary>
        /// Ean is nullable here.
        /// </summary>
        [Column(Name = "Ean", Header = "Ean", IsNullable = true)]
        public override string Ean { get; set; }
    }
}
