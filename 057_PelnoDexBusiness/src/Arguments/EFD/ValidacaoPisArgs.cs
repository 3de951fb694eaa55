/*
 * Bundles a fiscal regime, a PIS rate and a PIS CST entry, with no logic or checks.
 */
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;

namespace PelnoDex.Business.Arguments.EFD
{
    public class ValidacaoPisArgs
    {
        public EfdRegimeFiscalVO RegimeFiscal { get; set; }

        public decimal AliquotaPis { get; set; }

        public EfdCstPisVO CstPis { get; set; }
    }
}
