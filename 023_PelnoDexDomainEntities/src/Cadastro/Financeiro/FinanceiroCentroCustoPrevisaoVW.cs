/*
 * Maps the previsão entity onto a view defined by the named SQL resource. It inherits all mappings
 * and display rules and adds the IPersisted and IManagedEntity contracts.
 */
using PelnoDex.Domain.Contracts;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    [Table(Name = "VwCad_FinanceiroCentroCustoPrevisao", Description = "View de Cadastro de Centro de Custo Previsão", IsView = true, Resource = "View.VwCad_FinanceiroCentroCustoPrevisao.sql")]
    public class FinanceiroCentroCustoPrevisaoVW : FinanceiroCentroCustoPrevisaoVO, IPersisted, IManagedEntity
    {

    }
}
