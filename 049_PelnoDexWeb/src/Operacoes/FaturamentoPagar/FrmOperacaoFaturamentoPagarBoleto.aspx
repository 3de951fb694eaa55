<%@ Page Language="C#" CodeBehind="FrmOperacaoFaturamentoPagarBoleto.aspx.cs" Inherits="PelnoDex.Web.Operacoes.FaturamentoPagar.FrmOperacaoFaturamentoPagarBoleto" MasterPageFile="~/Operacoes/FaturamentoPagar/Master/Pages/WMOperacaoFaturamentoPagarDocumento.Master" %>

<asp:Content ContentPlaceHolderID="contentAlterarGrid" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PTextBox ID="txtTaxaValor" runat="server" />
    <uc1:PTextBox ID="txtValorParcela" runat="server" />
    <uc1:PTextBox ID="txtNumeroDocumento" runat="server" />
    <uc1:PTextBox ID="txtNossoNumero" runat="server" />
    <uc1:PTextArea ID="txtLinhaDigitavel" runat="server" />
</asp:Content>
