<%@ Page Language="C#" CodeBehind="FrmOperacaoRealizarFaturamentoPagar.aspx.cs" Inherits="PelnoDex.Web.Operacoes.FaturamentoPagar.FrmOperacaoRealizarFaturamentoPagar" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="pnlGenerico" runat="server" />
    <ext:Toolbar ID="toolBarButtons" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PCheckBox ID="chkGerarFinanceiro" runat="server" />
    <uc1:PHidden ID="HiddenPreVenda" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoKeys" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoPreFilters" runat="server" />
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PTabPanel ID="tabPreVenda" runat="server" />
    <uc1:PPanel ID="pnlFaturamento" runat="server" />
</asp:Content>
