/*
 * Decides whether a cedente can issue boletos through the API: the cedente must be non-null, have
 * HabilitarBoletoApi set, and have both a non-empty client id and a non-empty carteira id.
 */
using PelnoDex.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.Business.Cadastros.Financeiro
{
    public static class CedenteBusiness
    {
        #region Methods

        public static bool IsBoletoOnline(FinanceiroCedenteVO cedente)
        {
            if (cedente == null)
                return false;

            if (!cedente.HabilitarBoletoApi)
                return false;

            return !string.IsNullOrEmpty(cedente.IdeClientBoletoApi)
                && !string.IsNullOrEmpty(cedente.IdeCarteiraBoletoApi);
        }

        #endregion
    }
}
