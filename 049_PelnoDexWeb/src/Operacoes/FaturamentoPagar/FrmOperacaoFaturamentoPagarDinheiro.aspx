<%@ Page Language="C#" CodeBehind="FrmOperacaoFaturamentoPagarDinheiro.aspx.cs" Inherits="PelnoDex.Web.Operacoes.FaturamentoPagar.FrmOperacaoFaturamentoPagarDinheiro" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <uc1:PLabel ID="lblValorRestante" runat="server" />
    <uc1:PLabel ID="lblTroco" runat="server" />
    <uc1:PEntitySearchField ID="txtCentroCusto" runat="server" />
    <uc1:PTextBox ID="txtCentroCustoDescricao" runat="server" />
    <uc1:PEntitySearchField ID="txtRegistradora" runat="server" />
    <uc1:PTextBox ID="txtRegistradoraDescricao" runat="server" />
    <uc1:PEntitySearchField ID="txtTesouraria" runat="server" />
    <uc1:PTextBox ID="txtTesourariaDescricao" runat="server" />
    <uc1:PEntitySearchField ID="txtContaBancaria" runat="server" />
    <uc1:PTextBox ID="txtContaBancariaDescricao" runat="server" />
    <uc1:PTextBox ID="txtValor" runat="server" />
    <uc1:PFormButton ID="btnConfirmar" runat="server" OnDirectClick="btnConfirmar_Click" />
</asp:Content>
