<%@ Page Language="C#" CodeBehind="FrmOperacaoFaturamentoPagarCheque.aspx.cs" Inherits="PelnoDex.Web.Operacoes.FaturamentoPagar.FrmOperacaoFaturamentoPagarCheque" MasterPageFile="~/Operacoes/FaturamentoPagar/Master/Pages/WMOperacaoFaturamentoPagarDocumento.Master" %>

<asp:Content ContentPlaceHolderID="contentAlterarGrid" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:CompositeField ID="cpfBanco" runat="server" />
    <uc1:PEntitySearchField ID="txtBanco" runat="server" />
    <uc1:PTextBox ID="txtBancoDescricao" runat="server" />
    <uc1:PTextBox ID="txtAgencia" runat="server" />
    <uc1:PTextBox ID="txtConta" runat="server" />
    <uc1:PTextBox ID="txtEmitente" runat="server" />
    <uc1:PTextBox ID="txtEmitenteCnpjCpf" runat="server" />
    <uc1:PTextBox ID="txtFone" runat="server" />
    <uc1:PTextBox ID="txtValorParcela" runat="server" />
    <uc1:PTextBox ID="txtNumeroCheque" runat="server" />
</asp:Content>
