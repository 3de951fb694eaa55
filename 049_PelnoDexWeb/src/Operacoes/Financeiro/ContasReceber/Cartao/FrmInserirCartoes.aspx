<%@ Page Language="C#" CodeBehind="FrmInserirCartoes.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Cartao.FrmInserirCartoes" MasterPageFile="~/Operacoes/Financeiro/ContasReceber/Master/Pages/WMContaReceberInserir.Master" %>
<%@ Register Src="~/Gui/UserControls/Operacoes/Financeiro/UcCartaoParcelaReceber.ascx" TagPrefix="uc" TagName="UcCartaoParcelaReceber" %>

<asp:Content ContentPlaceHolderID="contentInsertCamposAdicionais" runat="server">
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:CompositeField ID="cpfBanco" runat="server" />
    <uc1:PEntitySearchField ID="txtBanco" runat="server" />
    <uc1:PTextBox ID="txtBancoDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtRedeCartao" runat="server" />
    <uc1:PTextBox ID="txtRedeCartaoDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtBandeiraCartao" runat="server" />
    <uc1:PTextBox ID="txtBandeiraCartaoDescricao" runat="server" />
    <uc1:PTextBox ID="txtAutorizacao" runat="server" />
    <uc1:PTextBox ID="txtNrDoc" runat="server" />
    <uc1:PTextBox ID="txtAgencia" runat="server" />
    <uc1:PTextBox ID="txtConta" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="Panel3" runat="server" />
    <uc:UcCartaoParcelaReceber ID="GridCartaoParcelasReceber" runat="server" />
    <ext:Panel ID="pnlCartao" runat="server" />
    <uc1:PPanel ID="pnlLeft" runat="server" />
    <uc1:PDateBox ID="txtDataVencimento" runat="server" />
    <uc1:PTextBox ID="txtValorParcela" runat="server" />
    <uc1:PTextBox ID="txtReferenciaParcela" runat="server" />
    <uc1:PPanel ID="pnlRight" runat="server" />
    <uc1:PTextArea ID="txtObservacoesParcela" runat="server" />
    <uc1:PButton ID="btnAlterar" runat="server" />
</asp:Content>
