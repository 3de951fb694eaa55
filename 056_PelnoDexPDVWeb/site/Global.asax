<%@ Application Codebehind="Global.asax.cs" Inherits="PelnoDex.PDV.Web.Global" Language="C#" %>
