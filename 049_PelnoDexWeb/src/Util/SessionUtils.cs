using log4net;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.UI.Enum;
using System;
using System.Web;
using System.Web.SessionState;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Web.Util
{
    /// <summary>
    /// Rotinas para auxílio da sessão web.
    /// </summary>
    public static class SessionUtils
    {
        /// <summary>
        /// Gerar o session log a partir dos dados do usuário logado.
        /// </summary>
        /// <param name="session">Sessão da aplicação web.</param>
        public static SessionLogVO GerarSessionLog(HttpSessionState session)
        {
            //Precisa passar os dados do usuário na trava para não perder a informação no logout.
            double usuarioId = session[SessionNameEnum.UsuarioCodigo.ToString()].ToDouble();
            string usuarioLogin = session[SessionNameEnum.UsuarioLogin.ToString()].FormatString();
            double empresaId = session[SessionNameEnum.EmpresaCodigo.ToString()].ToDouble();
            string empresaNome = session[SessionNameEnum.EmpresaNome.ToString()].FormatString();

            SessionLogVO sessionLog = new SessionLogVO()
            {
                UsuarioCodigo = usuarioId,
                UsuarioLogin = usuarioLogin,
                EmpresaCodigo = empresaId,
                EmpresaNome = empresaNome,
                SessionId = session.SessionID,
                DataHora = DateTime.Now
            };
            // The note always cites the login screen being opened over an active session, and it
            // takes SessionId and DataHora from the VO so the text matches the saved fields.
            sessionLog.Observacao = string.Format("Usuário [{0} - {1}] teve a sessão[{2}] encerrada " +
                                                  "às {3} pois a tela de login foi aberta durante uma sessão que estava ativa.",
                                                  usuarioId,
                                                  usuarioLogin,
                                                  sessionLog.SessionId,
                                                  sessionLog.DataHora.FormatDateTimeSimple()
                                                 );

            // The log is saved before it is returned, so the record exists even if the caller then
            // abandons the session.
            EntityUtils.SaveSingleOperation(sessionLog);
            return sessionLog;
        }
    }
}
