/*
 * Pairs an H005 record with a CST ICMS code and an ICMS rate in readonly fields that only the
 * constructor assigns.
 */
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Business.Operacoes.EFD
{
    public class SpedFiscalRegrasH005
    {
        public readonly PelnoDex.Fiscal.SpedFiscal.Registros.RegistroH005 RegistroH005;

        public readonly string CstIcms;

        public readonly decimal AliquotaIcms;

        public SpedFiscalRegrasH005(PelnoDex.Fiscal.SpedFiscal.Registros.RegistroH005 registroH005, string cstIcms, decimal aliquotaIcms)
        {
            this.RegistroH005 = registroH005;
            this.CstIcms = cstIcms;
            this.AliquotaIcms = aliquotaIcms;
        }
    }
}
