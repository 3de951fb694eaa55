/*
 * Reads transport invoices through the VwOpr_NotaFiscalTransporte view, whose SQL comes from the
 * resource named in the Table attribute, and adds person and company view records linked by the
 * cPessoa and cEmpresa keys.
 */
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;


namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Transporte
{
    [Table(Name = "VwOpr_NotaFiscalTransporte", IsView = true, Resource = "View.VwOpr_NotaFiscalTransporte.sql")]
    public class NotaFiscalTransporteVW : NotaFiscalTransporteVO
    {
        [BelongsTo(Name = "cPessoaVW", ForeignKey = "cPessoa", Description = "Código da Pessoa")]
        public PessoaVW PessoaVW { get; set; }

        [BelongsTo(Name = "cEmpresaVW", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVW EmpresaVW { get; set; }
    }
}
