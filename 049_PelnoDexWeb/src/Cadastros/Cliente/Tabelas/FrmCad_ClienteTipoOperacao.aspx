<%@ Page Language="C#" CodeBehind="FrmCad_ClienteTipoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Cliente.Tabelas.FrmCad_ClienteTipoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
</asp:Content>
