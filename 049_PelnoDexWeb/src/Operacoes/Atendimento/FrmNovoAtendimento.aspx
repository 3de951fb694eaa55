<%@ Page Language="C#" CodeBehind="FrmNovoAtendimento.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Atendimento.FrmNovoAtendimento" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PWindow ID="windowVendedor" runat="server" />
    <uc1:PPanel ID="pnlLogin" runat="server" />
    <ext:CompositeField ID="cpfVendedor" runat="server" />
    <uc1:PEntitySearchField ID="txtVendedor" runat="server" />
    <uc1:PTextBox ID="txtVendedorNome" runat="server" />
    <uc1:PTextBox ID="txtSenha" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PButton ID="btnConfirmarAcesso" runat="server" OnDirectClick="btnConfirmarAcesso_Click" />
</asp:Content>
