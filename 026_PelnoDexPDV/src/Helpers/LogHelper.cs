/*
 * Wrappers that hand log writes to LogBusiness on a task started by TaskUtils.StartNew, tagging
 * each entry with the logged-in user name. Overloads take an exception, a method name or
 * MethodBase, a message and a log type that defaults to Erro. The MethodBase overloads pass on
 * only its Name.
 */
using System;
using System.Reflection;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Business.Operacoes.Sistema;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Helpers
{
    public static class LogHelper
    {
        public static void GravarLogEnvioDadosMotivoFalhaTask(Exception ex)
            => TaskUtils.StartNew(() => LogBusiness.GravarLogEnvioDadosMotivoFalha(ex, GetUsuario()));

        /// <summary>
        /// Forwards to the extension overload below with a null message.
        /// </summary>
        public static void GravarLogTask(Exception ex, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Erro)
            => GravarLogTask(ex, null, tipoLog);

        /// <summary>
        /// GetUsuario runs inside the task, so the user name is read when the task executes, not
        /// when this method is called.
        /// </summary>
        public static void GravarLogTask(this Exception ex, string msg, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Erro)
            => TaskUtils.StartNew(() => LogBusiness.GravarLog(ex, msg, GetUsuario(), tipoLog));

        public static void GravarLogTask(Exception ex, string metodo, string msg, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Erro)
            => TaskUtils.StartNew(() => LogBusiness.GravarLog(ex, metodo, msg, GetUsuario(), tipoLog));

        public static void GravarLogTask(Exception ex, MethodBase metodo, string msg, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Erro)
            => TaskUtils.StartNew(() => LogBusiness.GravarLog(ex, metodo.Name, msg, GetUsuario(), tipoLog));

        public static void GravarLogTask(MethodBase metodo, string msg, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Erro)
            => GravarLogTask(metodo.Name, msg, tipoLog);

        public static void GravarLogTask(string metodo, string msg, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Erro)
           => TaskUtils.StartNew(() => LogBusiness.GravarLog(metodo, msg, GetUsuario(), tipoLog));

        /// <summary>
        /// Operator entries go through a separate LogBusiness call and carry no exception or log
        /// type.
        /// </summary>
        public static void GravarLogOperadorTask(string msg)
            => TaskUtils.StartNew(() => LogBusiness.GravarLogOperador(msg, GetUsuario()));

        /// <summary>
        /// Returns "PDV" when reading the logged-in user name throws for any reason, so this lookup
        /// cannot stop a log write.
        /// </summary>
        private static string GetUsuario()
        {
            try
            {
                return AppConfig.Ambiente.UsuarioLogadoNome;
            }
            catch 
            {
                return "PDV";
            }
        } 
    }
}
