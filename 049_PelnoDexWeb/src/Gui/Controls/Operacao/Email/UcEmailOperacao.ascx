<%@ Control Language="C#" CodeBehind="UcEmailOperacao.ascx.cs" Inherits="PelnoDex.Web.Gui.Controls.Operacao.Email.UcEmailOperacao" %>

