using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts.Persistence;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora
{
    /// <summary>
    /// Representação de Movimentação em Documento das Registradoras
    /// </summary>
    [Table(Name = "VwOpr_FinanceiroRegistradoraMovimentacaoDocumento", Description = "View de Movimentação em Documento das Registradoras", IsView = true, Resource = "View.VwOpr_FinanceiroRegistradoraMovimentacaoDocumento.sql")]
    public class RegistradoraMovimentacaoDocumentoVW : RegistradoraMovimentacaoDocumentoVO, IPersisted, IManagedEntity
    {
    }
}
