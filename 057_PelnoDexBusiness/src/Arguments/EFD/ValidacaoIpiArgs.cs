/*
 * Pairs an IPI rate with an IPI CST entry, with no logic or checks.
 */
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;

namespace PelnoDex.Business.Arguments.EFD
{
    public class ValidacaoIpiArgs
    {
        public decimal AliquotaIpi { get; set; }

        public EfdCstIpiVO CstIpi { get; set; }
    }
}
