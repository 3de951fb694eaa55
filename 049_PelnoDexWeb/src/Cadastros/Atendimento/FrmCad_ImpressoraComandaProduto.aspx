<%@ Page Language="C#" CodeBehind="FrmCad_ImpressoraComandaProduto.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Atendimento.FrmCad_ImpressoraComandaProduto" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="PPanel19" runat="server" />
    <ext:Toolbar ID="Toolbar3" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PLabel ID="lblImpressora" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PPanel ID="pnlProdutos" runat="server" />
    <uc1:PHidden ID="gridProdutosHiddenPreFilters" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="PPanel16" runat="server" />
    <ext:Toolbar ID="toolBarPesquisa" runat="server" />
    <uc1:PButton ID="btnAcoes" runat="server" />
    <ext:Menu ID="menuAcoes" runat="server" />
    <uc1:PMenuItem ID="btnIncluirProduto" runat="server" />
    <uc1:PMenuItem ID="btnExcluirProduto" runat="server" />
    <uc2:UcGridPanel ID="gridProdutos" runat="server" />
    <uc1:PWindow ID="windowProduto" runat="server" />
    <uc1:PPanel ID="PPanel12" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmarProduto" runat="server" />
    <uc1:PButton ID="btnCancelarProduto" runat="server" />
    <ext:CompositeField ID="CompositeField4" runat="server" />
    <uc1:PEntitySearchField ID="txtProdutoEmbalagem" runat="server" />
    <uc1:PTextBox ID="txtProdutoEmbalagemDescricao" runat="server" />
    <uc1:PCheckBox ID="chkIsRespeitarPontoVenda" runat="server" />
</asp:Content>
