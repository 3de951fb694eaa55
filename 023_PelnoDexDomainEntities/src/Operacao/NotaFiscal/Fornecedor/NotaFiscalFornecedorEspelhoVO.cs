/*
 * Maps the mirror of a supplier invoice to its own table, reusing every inherited invoice mapping.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    [Table(Name = "TbOpr_NotaFiscalFornecedorEspelho", Description = "Tabela de Espelho de Notas Fiscais de Fornecedores")]
    public class NotaFiscalFornecedorEspelhoVO : NotaFiscalFornecedorVO
    {
    }
}
