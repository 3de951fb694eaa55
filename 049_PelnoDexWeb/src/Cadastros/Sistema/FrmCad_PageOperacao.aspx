<%@ Page Language="C#" CodeBehind="FrmCad_PageOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Sistema.FrmCad_PageOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PTextBox ID="txtUrl" runat="server" />
    <uc1:PTextArea ID="txtSearchConfig" runat="server" />
</asp:Content>
