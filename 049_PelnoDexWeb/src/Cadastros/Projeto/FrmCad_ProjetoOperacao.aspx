<%@ Page Language="C#" CodeBehind="FrmCad_ProjetoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Projeto.FrmCad_ProjetoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>
<%@ Register Src="~/Gui/UserControls/Operacoes/Dev/UcProjetoUsuario.ascx" TagPrefix="uc" TagName="UcProjetoUsuario" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PTextBox ID="txtId" runat="server" />
    <uc1:PTextBox ID="txtNome" runat="server" />
    <uc1:PPanel ID="pnlProjeto" runat="server" />
    <uc:UcProjetoUsuario ID="cadProjetoUsuario" runat="server" />
</asp:Content>
