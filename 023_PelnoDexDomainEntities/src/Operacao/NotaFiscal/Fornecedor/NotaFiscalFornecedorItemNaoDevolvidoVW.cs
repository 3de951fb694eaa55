/*
 * Maps a view of supplier items with one extra column whose content, the quantity not returned, is
 * produced by the view's SQL resource.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    [Table(Name = "VwOpr_NotaFiscalFornecedorItemNaoDevolvido", Description = "View de Notas Fiscais de Fornecedor", IsView = true, Resource = "View.VwOpr_NotaFiscalFornecedorItemNaoDevolvido.sql")]
    public class NotaFiscalFornecedorItemNaoDevolvidoVW : NotaFiscalFornecedorItemVO
    {
        [Column(Name = "QuantidadeNaoDevolvida", Header = "QuantidadeNaoDevolvida")]
        public decimal QuantidadeNaoDevolvida { get; set; }
    }
}
