<%@ Application Language="C#" CodeBehind="Global.asax.cs" Inherits="PelnoDex.Web.Global" %>
