<%@ Page Language="C#" CodeBehind="FrmCad_BalancaOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Balanca.FrmCad_BalancaOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtNome" runat="server" />
    <ext:CompositeField ID="CompositeField4" runat="server" />
    <uc1:PEntitySearchField ID="txtDepartamento" runat="server" />
    <uc1:PTextBox ID="txtDepartamentoDescricao" runat="server" />
</asp:Content>
