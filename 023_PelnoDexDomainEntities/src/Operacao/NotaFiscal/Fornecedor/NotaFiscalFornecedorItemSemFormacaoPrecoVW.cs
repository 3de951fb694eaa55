/*
 * Two views share one base that adds a promotion flag to the price-formation item.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    /// <summary>
    /// No Table attribute, so this class only carries the shared IsPromocaoAtiva column for the two
    /// mapped views below.
    /// </summary>
    public class NotaFiscalFornecedorItemSemFormacaoPrecoBaseVW : NotaFiscalFornecedorItemFormacaoPrecoVW
    {
        [Column(Name = "IsPromocaoAtiva", Header = "Promoção Ativa?")]
        public bool IsPromocaoAtiva { get; set; }

    }


    /// <summary>
    /// Each subclass adds no columns and differs only in the view name and SQL resource it maps.
    /// </summary>
    [Table(Name = "VwOpr_NotaFiscalFornecedorItemSemFormacaoPrecoOriginal", Description = "View de Notas Fiscais de Fornecedor", IsView = true, Resource = "View.VwOpr_NotaFiscalFornecedorItemSemFormacaoPrecoGeral.sql")]
    public class NotaFiscalFornecedorItemSemFormacaoPrecoOriginalVW : NotaFiscalFornecedorItemSemFormacaoPrecoBaseVW
    {

    }
    [Table(Name = "VwOpr_NotaFiscalFornecedorItemSemFormacaoPreco", Description = "View de Notas Fiscais de Fornecedor", IsView = true, Resource = "View.VwOpr_NotaFiscalFornecedorItemSemFormacaoPreco.sql")]
    public class NotaFiscalFornecedorItemSemFormacaoPrecoVW : NotaFiscalFornecedorItemSemFormacaoPrecoBaseVW
    {

    }
}
