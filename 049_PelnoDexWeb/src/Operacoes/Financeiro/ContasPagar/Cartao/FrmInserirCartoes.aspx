<%@ Page Language="C#" CodeBehind="FrmInserirCartoes.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Cartao.FrmInserirCartoes" MasterPageFile="~/Operacoes/Financeiro/ContasPagar/Master/Pages/WMContaPagarInserir.Master" %>
<%@ Register Src="~/Gui/UserControls/Operacoes/Financeiro/UcCartaoParcelaPagar.ascx" TagPrefix="uc" TagName="UcCartaoParcelaPagar" %>

<asp:Content ContentPlaceHolderID="contentInsertCamposAdicionais" runat="server">
    <ext:CompositeField ID="cpfBanco" runat="server" />
    <uc1:PEntitySearchField ID="txtBanco" runat="server" />
    <uc1:PTextBox ID="txtBancoDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtBandeiraCartao" runat="server" />
    <uc1:PTextBox ID="txtBandeiraCartaoDescricao" runat="server" />
    <uc1:PTextBox ID="txtAutorizacao" runat="server" />
    <uc1:PTextBox ID="txtAgencia" runat="server" />
    <uc1:PTextBox ID="txtConta" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="Panel3" runat="server" />
    <uc:UcCartaoParcelaPagar ID="GridCartaoParcelasPagar" runat="server" />
    <uc1:PPanel ID="pnlBoleto" runat="server" />
    <uc1:PTextBox ID="txtValorParcela" runat="server" />
    <uc1:PDateBox ID="txtDataVencimento" runat="server" />
    <uc1:PTextBox ID="txtReferenciaParcela" runat="server" />
    <uc1:PTextArea ID="txtObservacoesParcela" runat="server" />
    <uc1:PButton ID="btnAlterar" runat="server" />
</asp:Content>
