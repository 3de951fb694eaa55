<%@ WebHandler Language="C#" Class="PelnoDex.Web.Util.Sistema.FuncaoHandler" %>
