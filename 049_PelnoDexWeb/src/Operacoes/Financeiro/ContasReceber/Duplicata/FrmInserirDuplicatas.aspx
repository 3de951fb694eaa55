<%@ Page Language="C#" CodeBehind="FrmInserirDuplicatas.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Duplicata.FrmInserirDuplicatas" MasterPageFile="~/Operacoes/Financeiro/ContasReceber/Master/Pages/WMContaReceberInserir.Master" %>
<%@ Register Src="~/Gui/UserControls/Operacoes/Financeiro/UcDuplicataParcelaReceber.ascx" TagPrefix="uc" TagName="UcDuplicataParcelaReceber" %>

<asp:Content ContentPlaceHolderID="contentInsertCamposAdicionais" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="Panel3" runat="server" />
    <uc:UcDuplicataParcelaReceber ID="GridDuplicataParcelasReceber" runat="server" />
    <ext:Panel ID="pnlDuplicata" runat="server" />
    <uc1:PPanel ID="pnlLeft" runat="server" />
    <uc1:PDateBox ID="txtDataVencimento" runat="server" />
    <uc1:PTextBox ID="txtValorParcela" runat="server" />
    <uc1:PTextBox ID="txtReferenciaParcela" runat="server" />
    <uc1:PPanel ID="pnlRight" runat="server" />
    <uc1:PTextArea ID="txtObservacoesParcela" runat="server" />
    <uc1:PButton ID="btnAlterar" runat="server" />
</asp:Content>
