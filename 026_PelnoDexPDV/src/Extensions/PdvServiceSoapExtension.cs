/*
 * Fills the service proxy's credential object and turns each WsResult into either an exception or
 * a typed value. CheckResult and every ResultAs method look at Erro first. A non-empty Erro
 * becomes an exception rebuilt from the type name in ErroTipo when that type resolves and derives
 * from Exception, and a WsResultException otherwise. Without an error, Result is unpacked: byte
 * arrays are unzipped into strings, strings are parsed into numbers or booleans or deserialized
 * into objects, and an absent Result gives the type's default.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Serializers;
using PelnoDex.PDV.Data.Service;
using PelnoDex.PDV.Exceptions;
using System;

namespace PelnoDex.PDV.Extensions
{
    public static class PdvServiceSoapExtension
    {
        /// <summary>
        /// empresaId is truncated by the int cast, for example 12.9 becomes 12, and a value outside
        /// the int range does not convert to the same number. The user name is fixed and the
        /// password comes from SenhaSuporteUtils.
        /// </summary>
        public static void SetUserCredentials(this PDVService service, double empresaId, string cnpj, string versao)
        {
            // Writes into the UserCredentialsValue object the proxy already holds rather than
            // replacing it, so that object must exist before this is called.
            service.UserCredentialsValue.Usuario = "veltatec";
            service.UserCredentialsValue.Senha = SenhaSuporteUtils.GetVeltatecPassword();
            service.UserCredentialsValue.Versao = versao;
            service.UserCredentialsValue.Cnpj = cnpj;
            service.UserCredentialsValue.Empresa = (int)empresaId;
        }

        /// <summary>
        /// Type.GetType resolves the name sent by the server and yields null when nothing matches,
        /// and that null falls through to WsResultException. A name without an assembly qualifier
        /// resolves only in the calling assembly or the core library. An empty ErroTipo skips the
        /// lookup.
        /// </summary>
        private static Exception GetWsException(WsResult wsResult)
        {
            Type erroTipo = null;
            if (!string.IsNullOrEmpty(wsResult.ErroTipo))
                erroTipo = Type.GetType(wsResult.ErroTipo);

            return GetWsException(wsResult.Erro, erroTipo);
        }

        private static Exception GetWsException(string erro, Type erroTipo)
        {
            if (erroTipo != null && typeof(Exception).IsAssignableFrom(erroTipo))
            {
                // Rebuilds the server's exception type with the message as its only constructor
                // argument. If the type has no such constructor, the failure is swallowed and the
                // generic exception is used. A type that is not an Exception is never created.
                try
                {
                    return (Exception)Activator.CreateInstance(erroTipo, erro);
                }
                catch { }

                return new WsResultException(erro);
            }

            return new WsResultException(erro);
        }

        /// <summary>
        /// Only Erro decides here. A null wsResult or an empty Erro returns quietly, whatever
        /// Result holds.
        /// </summary>
        public static void CheckResult(this WsResult wsResult)
        {
            if (!string.IsNullOrEmpty(wsResult?.Erro))
            {
                throw GetWsException(wsResult);
            }
        }

        private static T GetResult<T>(this WsResult wsResult)
        {
            return wsResult.GetResult<T>(null);
        }

        /// <summary>
        /// The error check runs before the null check, so a result carrying an error and no payload
        /// throws instead of returning default. A null wsResult or Result returns default, which is
        /// 0 for int, false for bool and null for double?. Any T not listed below also returns
        /// default, even when a payload is present.
        /// </summary>
        private static T GetResult<T>(this WsResult wsResult, string msgError)
        {
            if (!string.IsNullOrEmpty(wsResult?.Erro))
            {
                throw GetWsException(wsResult);
            }

            if (wsResult?.Result is null)
                return default;

            var type = typeof(T);
            if (type == typeof(byte[]))
            {
                return (T)wsResult.Result;
            }
            else if (type == typeof(string))
            {
                // A byte array requested as a string is treated as compressed text and unzipped.
                // Anything else goes through Convert.ToString under the current culture.
                if (wsResult.Result is byte[])
                    return (T)(object)CompressUtils.UnZip((byte[])wsResult.Result);

                return (T)(object)Convert.ToString(wsResult.Result);
            }
            else if (type == typeof(bool) || type == typeof(bool?))
            {
                // The (T)(object) cast is needed because a parsed value cannot convert to an open
                // T directly. Boxing and then unboxing works for both bool and bool?, so the
                // nullable variants never get null from this branch.
                return (T)(object)wsResult.TryResultAsBool(msgError);
            }
            else if (type == typeof(short) || type == typeof(short?))
            {
                return (T)(object)wsResult.TryResultAsInt16(msgError);
            }
            else if (type == typeof(int) || type == typeof(int?))
            {
                return (T)(object)wsResult.TryResultAsInt32(msgError);
            }
            else if (type == typeof(long) || type == typeof(long?))
            {
                return (T)(object)wsResult.TryResultAsInt64(msgError);
            }
            else if (type == typeof(double) || type == typeof(double?))
            {
                return (T)(object)wsResult.TryResultAsDouble(msgError);
            }
            else if (type == typeof(decimal) || type == typeof(decimal?))
            {
                return (T)(object)wsResult.TryResultAsDecimal(msgError);
            }
            else
            {
                return default;
            }
        }

        /// <summary>
        /// The public wrappers pass no message, so a parse failure reports the default text from
        /// GetErrorMsg.
        /// </summary>
        public static string ResultAsString(this WsResult wsResult)
        {
            return wsResult.GetResult<string>();
        }

        public static bool ResultAsBool(this WsResult wsResult)
        {
            return wsResult.GetResult<bool>();
        }

        public static int ResultAsInt32(this WsResult wsResult)
        {
            return wsResult.GetResult<int>();
        }

        public static double? ResultAsDoubleNullable(this WsResult wsResult)
        {
            return wsResult.GetResult<double?>();
        }

        public static double ResultAsDouble(this WsResult wsResult)
        {
            return wsResult.GetResult<double>();
        }

        public static decimal ResultAsDecimal(this WsResult wsResult)
        {
            return wsResult.GetResult<decimal>();
        }

        /// <summary>
        /// The payload is first read as a string, which unzips a byte array if that is what
        /// arrived, and then deserialized with ToObject. A null or empty string yields default
        /// instead of being parsed.
        /// </summary>
        public static T ResultAsObject<T>(this WsResult wsResult)
        {
            string result = wsResult.ResultAsString();
            if (!string.IsNullOrEmpty(result))
                return result.ToObject<T>();

            return default;
        }

        /// <summary>
        /// The string form is unzipped from Base64 first, and only a non-empty result is
        /// deserialized.
        /// </summary>
        public static T ResultAsObjectFromBase64<T>(this WsResult wsResult)
        {
            string result = wsResult.ResultAsString();
            string json = CompressUtils.UnZipFromBase64String(result);
            if (!string.IsNullOrEmpty(json))
                return json.ToObject<T>();

            return default;
        }

        private static string GetErrorMsg(string errorMsg)
        {
            if (string.IsNullOrEmpty(errorMsg))
            {
                return "WS com retorno inválido.";
            }
            return errorMsg;
        }

        /// <summary>
        /// bool.TryParse accepts True or False in any letter case and with surrounding spaces, but
        /// not 1 or 0, so a payload of 1 throws InvalidOperationException.
        /// </summary>
        private static bool TryResultAsBool(this WsResult wsResult, string errorMsg)
        {
            if (!bool.TryParse(Convert.ToString(wsResult.Result), out bool result))
            {
                throw new InvalidOperationException(GetErrorMsg(errorMsg));
            }
            return result;
        }

        private static short TryResultAsInt16(this WsResult wsResult, string errorMsg)
        {
            if (!short.TryParse(Convert.ToString(wsResult.Result), out short result))
            {
                throw new InvalidOperationException(GetErrorMsg(errorMsg));
            }
            return result;
        }

        /// <summary>
        /// Overflow counts as failure: 2147483648 is one past int.MaxValue, so it fails to parse
        /// and throws. Parsing uses the current culture, as does the Convert.ToString before it.
        /// </summary>
        private static int TryResultAsInt32(this WsResult wsResult, string errorMsg)
        {
            if (!int.TryParse(Convert.ToString(wsResult.Result), out int result))
            {
                throw new InvalidOperationException(GetErrorMsg(errorMsg));
            }
            return result;
        }

        private static long TryResultAsInt64(this WsResult wsResult, string errorMsg)
        {
            if (!long.TryParse(Convert.ToString(wsResult.Result), out long result))
            {
                throw new InvalidOperationException(GetErrorMsg(errorMsg));
            }
            return result;
        }

        private static double TryResultAsDouble(this WsResult wsResult, string errorMsg)
        {
            if (!double.TryParse(Convert.ToString(wsResult.Result), out double result))
            {
                throw new InvalidOperationException(GetErrorMsg(errorMsg));
            }
            return result;
        }

        private static decimal TryResultAsDecimal(this WsResult wsResult, string errorMsg)
        {
            if (!decimal.TryParse(Convert.ToString(wsResult.Result), out decimal result))
            {
                throw new InvalidOperationException(GetErrorMsg(errorMsg));
            }
            return result;
        }
    }
}
