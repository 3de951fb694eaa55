<%@ Page Language="C#" CodeBehind="FrmInserirCheques.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Cheque.FrmInserirCheques" MasterPageFile="~/Operacoes/Financeiro/ContasReceber/Master/Pages/WMContaReceberInserir.Master" %>
<%@ Register Src="~/Gui/UserControls/Operacoes/Financeiro/UcChequeParcelaReceber.ascx" TagPrefix="uc" TagName="UcChequeParcelaReceber" %>

<asp:Content ContentPlaceHolderID="contentInsertCamposAdicionais" runat="server">
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:CompositeField ID="cpfBanco" runat="server" />
    <uc1:PEntitySearchField ID="txtBanco" runat="server" />
    <uc1:PTextBox ID="txtBancoDescricao" runat="server" />
    <uc1:PTextBox ID="txtAgencia" runat="server" />
    <uc1:PTextBox ID="txtConta" runat="server" />
    <uc1:PTextBox ID="txtEmitente" runat="server" />
    <uc1:PTextBox ID="txtEmitentePessoa" runat="server" />
    <uc1:PTextBox ID="txtFone" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="Panel3" runat="server" />
    <uc:UcChequeParcelaReceber ID="GridChequeParcelasReceber" runat="server" />
    <ext:Panel ID="pnlCheques" runat="server" />
    <uc1:PPanel ID="pnlLeft" runat="server" />
    <uc1:PDateBox ID="txtDataVencimento" runat="server" />
    <uc1:PTextBox ID="txtValorParcela" runat="server" />
    <uc1:PTextBox ID="txtNumeroCheque" runat="server" />
    <uc1:PTextBox ID="txtReferenciaParcela" runat="server" />
    <uc1:PPanel ID="pnlRight" runat="server" />
    <uc1:PTextArea ID="txtObservacoesParcela" runat="server" />
    <uc1:PButton ID="btnAlterar" runat="server" />
    <uc1:PButton ID="btnAlterarTodos" runat="server" />
</asp:Content>
