<%@ Page Language="C#" CodeBehind="FrmInserirBoletos.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto.FrmInserirBoletos" MasterPageFile="~/Operacoes/Financeiro/ContasReceber/Master/Pages/WMContaReceberInserir.Master" %>
<%@ Register Src="~/Gui/UserControls/Operacoes/Financeiro/UcBoletoParcelaReceber.ascx" TagPrefix="uc" TagName="UcBoletoParcelaReceber" %>

<asp:Content ContentPlaceHolderID="contentInsertCamposAdicionais" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:CompositeField ID="cpfCedente" runat="server" />
    <uc1:PEntitySearchField ID="txtCedente" runat="server" />
    <uc1:PTextBox ID="txtCedenteName" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="panelBoletoParcela" runat="server" />
    <uc:UcBoletoParcelaReceber ID="GridBoletoParcelasReceber" runat="server" />
    <ext:Panel ID="pnlBoleto" runat="server" />
    <uc1:PPanel ID="pnlLeft" runat="server" />
    <uc1:PDateBox ID="txtDataVencimento" runat="server" />
    <uc1:PTextBox ID="txtValorParcela" runat="server" />
    <uc1:PTextBox ID="txtReferenciaParcela" runat="server" />
    <uc1:PPanel ID="pnlRight" runat="server" />
    <uc1:PTextArea ID="txtObservacoesParcela" runat="server" />
    <uc1:PButton ID="btnAlterar" runat="server" />
</asp:Content>
