/*
 * Bundles a fiscal regime, a COFINS rate and a COFINS CST entry, with no logic or checks.
 */
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;

namespace PelnoDex.Business.Arguments.EFD
{
    public class ValidacaoCofinsArgs
    {
        public EfdRegimeFiscalVO RegimeFiscal { get; set; }

        public decimal AliquotaCofins { get; set; }

        public EfdCstCofinsVO CstCofins { get; set; }
    }
}
