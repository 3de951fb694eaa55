<%@ Page Language="C#" CodeBehind="FrmInserirDuplicatas.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Duplicata.FrmInserirDuplicatas" MasterPageFile="~/Operacoes/Financeiro/ContasPagar/Master/Pages/WMContaPagarInserir.Master" %>
<%@ Register Src="~/Gui/UserControls/Operacoes/Financeiro/UcDuplicataParcelaPagar.ascx" TagPrefix="uc" TagName="UcDuplicataParcelaPagar" %>

<asp:Content ContentPlaceHolderID="contentInsertCamposAdicionais" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="Panel3" runat="server" />
    <uc:UcDuplicataParcelaPagar ID="GridDuplicataParcelasPagar" runat="server" />
    <uc1:PPanel ID="pnlDuplicata" runat="server" />
    <uc1:PTextBox ID="txtValorParcela" runat="server" />
    <uc1:PDateBox ID="txtDataVencimento" runat="server" />
    <uc1:PTextBox ID="txtNumeroDocumento" runat="server" />
    <uc1:PTextBox ID="txtReferenciaParcela" runat="server" />
    <uc1:PTextArea ID="txtObservacoesParcela" runat="server" />
    <uc1:PButton ID="btnAlterar" runat="server" />
</asp:Content>
