<%@ WebHandler Language="C#" Class="PelnoDex.Web.Util.Notificacao.NotificacaoHandler" %>
