/*
 * Reads supplier invoices from a view defined by an embedded SQL script. It reuses every mapped
 * member of NotaFiscalFornecedorVO and adds two counts per invoice, one for formation and one for
 * billing. It also declares IPersisted and IManagedEntity.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    [TableAttribute(Name = "VwOpr_NotaFiscalFornecedor", Description = "View de Notas Fiscais de Fornecedor", IsView = true, Resource = "View.VwOpr_NotaFiscalFornecedor.sql")]
    public class NotaFiscalFornecedorVW : NotaFiscalFornecedorVO, IPersisted, IManagedEntity
    {
        [Column(Name = "QuantidadeFormacao", Header = "Quantidade de Formação", IsNullable = true)]
        public int QuantidadeFormacao { get; set; }

        [Column(Name = "QuantidadeFaturamento", Header = "Quantidade de Faturamento", IsNullable = true)]
        public int QuantidadeFaturamento { get; set; }
    }
}
