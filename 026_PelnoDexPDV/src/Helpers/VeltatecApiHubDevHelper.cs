/*
 * Wraps CEP, CPF and CNPJ lookups from the HubDev client so they run as background tasks with a
 * progress message over the owner window. Each lookup returns a tuple holding either the result or
 * an error text. Exceptions are caught and their message is returned instead of being thrown.
 */
using Veltatec.Api.HubDev.Client.Helpers;
using Veltatec.Api.HubDev.Client.Results.Cep;
using Veltatec.Api.HubDev.Client.Results.Cnpj;
using Veltatec.Api.HubDev.Client.Results.Cpf;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Helpers;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PelnoDex.PDV.Helpers
{
    internal static class VeltatecApiHubDevHelper
    {
        /// <summary>
        /// On success the error is null; on any exception the result is null and the error holds
        /// the exception message.
        /// </summary>
        public static (ConsultaCepResult consultaCepResult, String error) ConsultarCep(IWin32Window owner,
                                                                                       String cep)
        {
            try
            {
                var consultaCepResult = RunTask(owner, $"Localizando CEP {cep}", async () => await ConsultaHelper.ConsultarCep(cep));
                return (consultaCepResult, null);
            }
            catch (Exception ex)
            {
                return (null, ex.Message);
            }
        }

        public static (ConsultaCpfResult consultaCpfResult, String error) ConsultarCpf(IWin32Window owner,
                                                                                       String cpf,
                                                                                       DateTime dataNascimento)
        {
            try
            {
                // The CPF is formatted only for the progress text; the raw string and birth date
                // are what go to the lookup.
                var consultaCpfResult = RunTask(owner, $"Consultando CPF {cpf.FormatCpf()}", async () => await ConsultaHelper.ConsultarCpf(cpf, dataNascimento));
                return (consultaCpfResult, null);
            }
            catch (Exception ex)
            {
                return (null, ex.Message);
            }
        }

        public static (ConsultaCnpjResult consultaCnpjResult, String error) ConsultarCnpj(IWin32Window owner,
                                                                                          String cnpj)
        {
            try
            {
                // As with the CPF, only the progress text uses the formatted CNPJ.
                var consultaCnpjResult = RunTask(owner, $"Consultando CNPJ {cnpj.FormatCnpj()}", async () => await ConsultaHelper.ConsultarCnpj(cnpj));
                return (consultaCnpjResult, null);
            }
            catch (Exception ex)
            {
                return (null, ex.Message);
            }
        }

        /// <summary>
        /// Forwards to BackgroundWorkerHelper.RunTask with the owner, message and task factory,
        /// passing an opacity that defaults to 0.5.
        /// </summary>
        static T RunTask<T>(IWin32Window owner,
                            String msg,
                            Func<Task<T>> function,
                            Double opacity = 0.5)
        {
            return BackgroundWorkerHelper.RunTask<T>(owner, msg, function, opacity);
        }
    }
}
