<%@ Control Language="C#" CodeBehind="UcCadConvenioCliente.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.CRM.UcCadConvenioCliente" %>

