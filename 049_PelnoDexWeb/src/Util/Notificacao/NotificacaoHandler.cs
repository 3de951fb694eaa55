/*
 * Answers the badge polling scripts with three counters as plain text. The lib value is split on
 * '-', and each token msg, not or sup runs one NotificacaoUtils count; msg and not count for the
 * user id in us. Unknown tokens are ignored, and counters that are not asked for stay 0.
 */
using System;
using System.Web;

namespace PelnoDex.Web.Util.Notificacao
{
    public class NotificacaoHandler : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            int numOfMensagens = 0;
            int numOfNotificacoes = 0;
            int numOfSupervisorNotificacoes = 0; 

            var libs = context.Request.QueryString["lib"].Split('-');
            foreach (var lib in libs)
            {
                if (lib == "msg")
                {
                    numOfMensagens = NotificacaoUtils.NumberOfMessagesHandler(Convert.ToDouble(context.Request.QueryString["us"]));
                }

                if (lib == "not")
                {
                    numOfNotificacoes = NotificacaoUtils.NumberOfNotificationHandler(Convert.ToDouble(context.Request.QueryString["us"]));
                }

                if (lib == "sup")
                {
                    numOfSupervisorNotificacoes = NotificacaoUtils.NumberOfSupervisorNotification();
                }
            }

            var response = context.Response;
            response.ContentType = "text/plain";
            // The counters are written in the order notifications, messages, supervisor, each
            // capped at 999, so lib=not-sup with 1500 notifications and 2 supervisor items yields
            // "999,0,2".
            response.Write(string.Format("{0},{1},{2}", (numOfNotificacoes > 999 ? 999 : numOfNotificacoes), (numOfMensagens > 999 ? 999 : numOfMensagens), (numOfSupervisorNotificacoes > 999 ? 999 : numOfSupervisorNotificacoes)));
        }


        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
