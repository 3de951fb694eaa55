using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts.Persistence;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora
{
    /// <summary>
    /// Representação de Movimentação em Espécie das Registradoras
    /// </summary>
    [Table(Name = "VwOpr_FinanceiroRegistradoraMovimentacaoEspecie", Description = "View de Movimentação em Espécie das Registradoras", IsView = true, Resource = "View.VwOpr_FinanceiroRegistradoraMovimentacaoEspecie.sql")]
    public class RegistradoraMovimentacaoEspecieVW : RegistradoraMovimentacaoEspecieVO, IPersisted, IManagedEntity
    {
    }
}
