/*
 * Maps the movement columns inherited from TesourariaMovimentacaoEspecieVO onto a database view
 * defined by an embedded SQL resource, and adds the IPersisted and IManagedEntity contracts.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts.Persistence;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria
{
    [Table(Name = "VwOpr_FinanceiroTesourariaMovimentacaoEspecie", Description = "View de Movimentação em Espécie das Tesourarias", IsView = true, Resource = "View.VwOpr_FinanceiroTesourariaMovimentacaoEspecie.sql")]
    public class TesourariaMovimentacaoEspecieVW : TesourariaMovimentacaoEspecieVO, IPersisted, IManagedEntity
    {

    }
}
