/*
 * Carries a web service reply: a result object, a count, error and message text, a block flag and
 * a Gestor field set from Preferences.ApplicationType. Factory methods create success or failure
 * replies, and the extensions turn an existing reply into a failure.
 */
using PelnoDex.PDV.Web.Config;
using PelnoDex.PDV.Web.IntegratorBusiness;
using System;
using System.Web;

namespace PelnoDex.PDV.Web.Results
{
    public class WsResult
    {
        /// <summary>
        /// These defaults make Erro and Mensagem empty strings instead of null. They still apply
        /// when the factories use object initializers, because initializers run after the
        /// constructor.
        /// </summary>
        public WsResult()
        {
            this.Erro = string.Empty;
            this.Count = 0;
            this.IsBloqueado = false;
            this.Mensagem = string.Empty;
        }

        internal static WsResult Success()
        {
            return new WsResult {
                Result = true,
                Gestor = Preferences.ApplicationType.ToString(),
            };
        }

        /// <summary>
        /// Only Mensagem takes the exception text. Erro stays empty and ErroTipo stays null.
        /// </summary>
        internal static WsResult Invalid(Exception ex)
        {
            return new WsResult {
                Result = false,
                Mensagem = ex.Message,
                Gestor = Preferences.ApplicationType.ToString(),
            };
        }

        public object Result { get; set; }
        public int Count { get; set; }
        public string Erro { get; set; }
        public string ErroTipo { get; set; }
        public bool IsBloqueado { get; set; }
        public string Mensagem { get; set; }
        public string Gestor { get; set; }
        public string Contrato { get; set; }
    }

    internal static class WsResultExtension
    {
        /// <summary>
        /// Delegates to the two-argument overload with Result set to false.
        /// </summary>
        public static void Invalid(this WsResult wsResult, Exception ex)
        {
            wsResult.Invalid(result: false, ex);
        }

        /// <summary>
        /// Changes the given instance in place. Erro and ErroTipo keep whatever they held before,
        /// so only Result, Mensagem and Gestor change.
        /// </summary>
        public static void Invalid(this WsResult wsResult, object result, Exception ex)
        {
            wsResult.Result = result;
            wsResult.Mensagem = ex.Message;
            wsResult.Gestor = Preferences.ApplicationType.ToString();
        }
    }
}
