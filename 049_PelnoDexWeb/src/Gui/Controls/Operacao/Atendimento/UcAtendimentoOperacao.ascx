<%@ Control Language="C#" CodeBehind="UcAtendimentoOperacao.ascx.cs" Inherits="PelnoDex.Web.Gui.Controls.Operacao.Atendimento.UcAtendimentoOperacao" %>

