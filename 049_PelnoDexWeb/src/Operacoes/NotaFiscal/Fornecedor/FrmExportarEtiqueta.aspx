<%@ Page Language="C#" CodeBehind="FrmExportarEtiqueta.aspx.cs" Inherits="PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor.FrmExportarEtiqueta" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PHidden ID="hiddenNotaPrimaryKey" runat="server" />
    <uc1:PHidden ID="hiddenEmpresa" runat="server" />
    <uc1:PHidden ID="hiddenPessoa" runat="server" />
    <uc1:PHidden ID="hiddenModelo" runat="server" />
    <uc1:PHidden ID="hiddenSerie" runat="server" />
    <uc1:PHidden ID="hiddenNumero" runat="server" />
    <uc1:PCheckBox ID="chkImprimirQuantidade" runat="server" />
    <uc1:PCheckBox ID="chkUtilizarUnidadeTributavel" runat="server" />
    <uc1:PCheckBox ID="chkUtilizarAlteracaoPreco" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:TabPanel ID="tabPanel" runat="server" />
    <uc1:PPanel ID="pnlEtiquetasProduto" runat="server" />
    <uc1:PHidden ID="gridNotaFiscalFornecedorItemsHiddenPreFilters" runat="server" />
    <ext:BorderLayout ID="BorderLayout2" runat="server" />
    <uc2:UcGridPanel ID="gridNotaFiscalFornecedorItems" runat="server" />
</asp:Content>
