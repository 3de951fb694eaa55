<%@ Control Language="C#" CodeBehind="UcDesistenciaMotivo.ascx.cs" Inherits="PelnoDex.Web.Gui.Controls.Operacao.CRM.UcDesistenciaMotivo" %>

