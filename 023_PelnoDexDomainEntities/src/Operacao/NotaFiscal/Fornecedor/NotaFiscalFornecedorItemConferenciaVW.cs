/*
 * Maps the database view named below, built from its SQL resource, onto a full supplier item plus
 * two quantity columns. The class computes neither value, so how Diferenca relates to
 * QuantidadeRegistrada is decided by that SQL.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    [Table(Name = "VwOpr_NotaFiscalFornecedorItemConferencia", Description = "View de Notas Fiscais de Fornecedor", IsView = true, Resource = "View.VwOpr_NotaFiscalFornecedorItemConferencia.sql")]
    public class NotaFiscalFornecedorItemConferenciaVW : NotaFiscalFornecedorItemVO
    {
        [Column(Name = "QuantidadeRegistrada", Header = "QuantidadeRegistrada")]
        public decimal QuantidadeRegistrada { get; set; }

        [Column(Name = "Diferenca", Header = "Diferenca")]
        public decimal Diferenca { get; set; }
    }
}
