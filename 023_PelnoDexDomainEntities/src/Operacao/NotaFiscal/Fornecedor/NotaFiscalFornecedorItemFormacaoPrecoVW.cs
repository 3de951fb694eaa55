/*
 * Maps a price-formation view of supplier items. It extends the full item with the id of the item
 * row it came from, and the two no-price-formation views inherit from it.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    [Table(Name = "VwOpr_NotaFiscalFornecedorItemFormacaoPreco", Description = "View de Notas Fiscais de Fornecedor", IsView = true, Resource = "VwOpr_NotaFiscalFornecedorItemFormacaoPreco.sql")]
    public class NotaFiscalFornecedorItemFormacaoPrecoVW : NotaFiscalFornecedorItemVO
    {
        /// <summary>
        /// Non-nullable double, unlike the inherited nullable Id, read from the view column
        /// cNotaFiscalFornecedorItemOriginal.
        /// </summary>
        [Column(Name = "cNotaFiscalFornecedorItemOriginal", Header = "ID Original")]
        public double IdOriginal { get; set; }
    }
}
