<%@ Page Language="C#" CodeBehind="FrmRecebimentoParaCartao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.FrmRecebimentoParaCartao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <uc1:PHidden ID="HiddenLiberacaoKey" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <ext:CompositeField ID="CompositeField5" runat="server" />
    <uc1:PEntitySearchField ID="txtContaBancaria" runat="server" />
    <uc1:PTextBox ID="txtContaBancariaDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtCentroCustoTaxa" runat="server" />
    <uc1:PTextBox ID="txtCentroCustoTaxaDescricao" runat="server" />
    <uc1:PTextBox ID="txtCartaoTaxaValor" runat="server" />
    <uc1:PHidden ID="hiddenCartaoTaxaValor" runat="server" />
</asp:Content>
