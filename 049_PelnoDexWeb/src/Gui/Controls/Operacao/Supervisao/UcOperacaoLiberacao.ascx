<%@ Control Language="C#" CodeBehind="UcOperacaoLiberacao.ascx.cs" Inherits="PelnoDex.Web.Gui.Controls.Operacao.Supervisao.UcOperacaoLiberacao" %>

