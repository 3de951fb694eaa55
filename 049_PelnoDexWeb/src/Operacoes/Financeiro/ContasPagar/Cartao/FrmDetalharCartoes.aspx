<%@ Page Language="C#" CodeBehind="FrmDetalharCartoes.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Cartao.FrmDetalharCartoes" MasterPageFile="~/Operacoes/Financeiro/ContasPagar/Master/Pages/WMContaPagarDetalhar.Master" %>

<asp:Content ContentPlaceHolderID="contentDetalhar" runat="server">
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:CompositeField ID="cpfBanco" runat="server" />
    <uc1:PEntitySearchField ID="txtBanco" runat="server" />
    <uc1:PTextBox ID="txtBancoDescricao" runat="server" />
    <uc1:PTextBox ID="txtAgencia" runat="server" />
    <uc1:PTextBox ID="txtNumeroConta" runat="server" />
    <uc1:PHidden ID="PHidden1" runat="server" />
</asp:Content>
