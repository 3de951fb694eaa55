<%@ Page Language="C#" CodeBehind="InserirCheques.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Cheque.FrmInserirCheques" MasterPageFile="~/Operacoes/Financeiro/ContasPagar/Master/Pages/WMContaPagarInserir.Master" %>
<%@ Register Src="~/Gui/UserControls/Operacoes/Financeiro/UcChequeParcelaPagar.ascx" TagPrefix="uc" TagName="UcChequeParcelaPagar" %>

<asp:Content ContentPlaceHolderID="contentInsertCamposAdicionais" runat="server">
    <uc1:PEntitySearchField ID="txtBanco" runat="server" />
    <uc1:PTextBox ID="txtBancoDescricao" runat="server" />
    <uc1:PEntitySearchField ID="txtContaBancaria" runat="server" />
    <uc1:PTextBox ID="txtContaBancariaDescricao" runat="server" />
    <uc1:PButton ID="btnContaBancaria" runat="server" />
    <uc1:PTextBox ID="txtAgencia" runat="server" />
    <uc1:PTextBox ID="txtConta" runat="server" />
    <uc1:PTextBox ID="txtEmitente" runat="server" />
    <uc1:PTextBox ID="txtEmitentePessoa" runat="server" />
    <uc1:PTextBox ID="txtFone" runat="server" />
    <uc:UcChequeParcelaPagar ID="GridChequeParcelasPagar" runat="server" />
    <uc1:PTextBox ID="txtValorParcela" runat="server" />
    <uc1:PDateBox ID="txtDataEmissao" runat="server" />
    <uc1:PDateBox ID="txtDataVencimento" runat="server" />
    <uc1:PTextBox ID="txtNumeroDocumento" runat="server" />
    <uc1:PTextBox ID="txtNumeroCheque" runat="server" />
    <uc1:PTextBox ID="txtReferenciaParcela" runat="server" />
    <uc1:PTextArea ID="txtObservacoesParcela" runat="server" />
    <uc1:PButton ID="btnAlterar" runat="server" />
</asp:Content>
