<%@ Page Language="C#" CodeBehind="FrmInserirBoletos.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Boleto.FrmInserirBoletos" MasterPageFile="~/Operacoes/Financeiro/ContasPagar/Master/Pages/WMContaPagarInserir.Master" %>
<%@ Register Src="~/Gui/UserControls/Operacoes/Financeiro/UcBoletoParcelaPagar.ascx" TagPrefix="uc" TagName="UcBoletoParcelaPagar" %>

<asp:Content ContentPlaceHolderID="contentInsertCamposAdicionais" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PTextBox ID="txtTaxaValor" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="panelBoletoParcela" runat="server" />
    <uc:UcBoletoParcelaPagar ID="GridBoletoParcelasPagar" runat="server" />
    <uc1:PPanel ID="pnlBoleto" runat="server" />
    <uc1:PTextBox ID="txtValorParcela" runat="server" />
    <uc1:PDateBox ID="txtDataVencimento" runat="server" />
    <uc1:PTextBox ID="txtLinhaDigitavel" runat="server" />
    <uc1:PTextBox ID="txtNossoNumero" runat="server" />
    <uc1:PTextBox ID="txtReferenciaParcela" runat="server" />
    <uc1:PTextArea ID="txtObservacoesParcela" runat="server" />
    <uc1:PButton ID="btnAlterar" runat="server" />
</asp:Content>
