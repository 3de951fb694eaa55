<%@ Page Language="C#" CodeBehind="FrmCad_ProdutoEmbalagemEquivalenciaOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.FrmCad_ProdutoEmbalagemEquivalenciaOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PWindow ID="windowProduto" runat="server" />
    <uc1:PPanel ID="PPanel12" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmarProduto" runat="server" />
    <uc1:PButton ID="btnCancelarProduto" runat="server" />
    <ext:CompositeField ID="cpfEmbalagem" runat="server" />
    <uc1:PEntitySearchField ID="txtProdutoEmbalagem" runat="server" />
    <uc1:PTextBox ID="txtProdutoEmbalagemDescricao" runat="server" />
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <ext:Toolbar ID="toolbarPrincipal" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnCancelar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout" runat="server" />
    <uc1:PPanel ID="pnlColuna1" runat="server" />
    <uc1:PHidden ID="hiddenEquivalenciaPrimaryKey" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PDateBox ID="txtDataAlteracao" runat="server" />
    <uc1:PPanel ID="pnlColuna2" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <ext:CompositeField ID="cpfEmbalagemBase" runat="server" />
    <uc1:PEntitySearchField ID="txtProdutoEmbalagemBase" runat="server" />
    <uc1:PTextBox ID="txtProdutoEmbalagemBaseDescricao" runat="server" />
    <uc1:PPanel ID="pnlBotao" runat="server" />
    <uc1:PButton ID="btnIniciarEquivalencia" runat="server" />
    <uc1:PPanel ID="PPanel4" runat="server" />
    <uc1:PPanel ID="pnlProdutos" runat="server" />
    <uc1:PHidden ID="gridProdutoEmbalagemHiddenPreFilters" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="PPanel16" runat="server" />
    <ext:Toolbar ID="toolBarPesquisa" runat="server" />
    <uc1:PButton ID="btnAcoes" runat="server" />
    <ext:Menu ID="menuAcoes" runat="server" />
    <uc1:PMenuItem ID="btnIncluirProduto" runat="server" />
    <uc1:PMenuItem ID="btnExcluirProduto" runat="server" />
    <uc2:UcGridPanel ID="gridProdutoEmbalagem" runat="server" />
</asp:Content>
