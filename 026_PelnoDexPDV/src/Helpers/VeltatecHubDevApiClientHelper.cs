/*
 * Runs postal-code, CPF and CNPJ lookups as background tasks that show a progress message over the
 * owner window. Each method returns a pair: the result with a null message on success, or null
 * with the exception's message on failure, so callers check the second item instead of catching.
 */
using System;
using System.Threading.Tasks;
using Veltatec.Api.HubDev.Client.Helpers;
using Veltatec.Api.HubDev.Client.Results.Cep;
using Veltatec.Api.HubDev.Client.Results.Cnpj;
using Veltatec.Api.HubDev.Client.Results.Cpf;
using Veltatec.Win.UI.Helpers;
using Veltatec.Base.Utils;
using System.Windows.Forms;

namespace PelnoDex.PDV.Helpers
{
    internal static class VeltatecHubDevApiClientHelper
    {
        public static (ConsultaCepResult, string) ConsultarCep(IWin32Window owner, string cep)
        {
            ConsultaCepResult result;
            try
            {
                result = RunTask(owner, "Localizando CEP " + cep, async () => await ConsultaHelper.ConsultarCep(cep));
                return (result, null);
            }
            catch (Exception ex)
            {
                return (null, ex.Message);
            }
        }

        public static (ConsultaCpfResult, string) ConsultarCpf(IWin32Window owner, string cpf, DateTime dataNascimento)
        {
            ConsultaCpfResult result;
            try
            {
                // The formatted CPF appears only in the progress text; the lookup receives the raw
                // value together with the birth date.
                result = RunTask(owner, "Consultando CPF " + FormaterUtils.FormatCpf(cpf), async () => await ConsultaHelper.ConsultarCpf(cpf, dataNascimento));
                return (result, null);
            }
            catch (Exception ex)
            {
                return (null, ex.Message);
            }
        }

        public static (ConsultaCnpjResult, string) ConsultarCnpj(IWin32Window owner, string cnpj)
        {
            ConsultaCnpjResult result;
            try
            {
                // Same shape as the CPF lookup: the formatted CNPJ goes into the message and the
                // raw CNPJ is sent.
                result = RunTask(owner, "Consultando CNPJ " + FormaterUtils.FormatCnpj(cnpj), async () => await ConsultaHelper.ConsultarCnpj(cnpj));
                return (result, null);
            }
            catch (Exception ex)
            {
                return (null, ex.Message);
            }
        }

        /// <summary>
        /// Forwards to BackgroundWorkerHelper with the 0.5 default opacity, which no caller here
        /// overrides.
        /// </summary>
        private static T RunTask<T>(IWin32Window owner, string msg, Func<Task<T>> function, double opacity = 0.5) => BackgroundWorkerHelper.RunTask(owner, msg, function, opacity);
    }
}
