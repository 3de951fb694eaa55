<%@ Page Language="C#" CodeBehind="FrmCad_DepartamentoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Balanca.FrmCad_DepartamentoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtNome" runat="server" />
</asp:Content>
