<%@ Page Language="C#" CodeBehind="FrmCompraNaoFiscalExportarEtiqueta.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Compra.FrmCompraNaoFiscalExportarEtiqueta" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PHidden ID="hiddenCompraNaoFiscalPrimaryKey" runat="server" />
    <uc1:PCheckBox ID="chkImprimirQuantidade" runat="server" />
    <uc1:PCheckBox ID="chkUtilizarUnidadeTributavel" runat="server" />
    <uc1:PCheckBox ID="chkUtilizarAlteracaoPreco" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:TabPanel ID="tabPanel" runat="server" />
    <uc1:PPanel ID="pnlEtiquetasProduto" runat="server" />
    <uc1:PHidden ID="gridCompraNaoFiscalItemsHiddenPreFilters" runat="server" />
    <ext:BorderLayout ID="BorderLayout2" runat="server" />
    <uc2:UcGridPanel ID="gridCompraNaoFiscalItems" runat="server" />
</asp:Content>
