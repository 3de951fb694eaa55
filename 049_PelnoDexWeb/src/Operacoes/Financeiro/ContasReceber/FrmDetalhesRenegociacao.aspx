<%@ Page Language="C#" CodeBehind="FrmDetalhesRenegociacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.FrmDetalhesRenegociacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="viewPort1" runat="server" />
    <uc1:PPanel ID="panelDetalhes" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout1" runat="server" />
    <uc1:PPanel ID="pnlParcelasRenegociadas" runat="server" />
    <ext:Toolbar ID="toolBarPesquisa" runat="server" />
    <uc1:PHidden ID="gridParcelasRenegociadasHiddenPreFilters" runat="server" />
    <uc1:PPanel ID="PPanel8" runat="server" />
    <uc2:UcGridPanel ID="gridParcelasRenegociadas" runat="server" />
    <uc1:PPanel ID="pnlParcelasGeradas" runat="server" />
    <ext:Toolbar ID="toolBar1" runat="server" />
    <uc1:PHidden ID="gridParcelasGeradasHiddenPreFilters" runat="server" />
    <uc1:PPanel ID="PPanel9" runat="server" />
    <uc2:UcGridPanel ID="gridParcelasGeradas" runat="server" />
</asp:Content>
