<%@ Page Language="C#" CodeBehind="FrmCad_ClientePessoaFisica.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Cliente.FrmCad_ClientePessoaFisica" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Cliente/UcClienteBloqueio.ascx" TagPrefix="uc" TagName="UcClienteBloqueio" %>

<asp:Content ContentPlaceHolderID="contentHolderCadastro" runat="server">
    <uc:UcClienteBloqueio ID="ucClienteBloqueio" runat="server" />
</asp:Content>
