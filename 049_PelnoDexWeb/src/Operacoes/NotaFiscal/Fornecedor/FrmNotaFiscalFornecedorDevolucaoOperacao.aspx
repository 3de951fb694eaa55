<%@ Page Language="C#" CodeBehind="FrmNotaFiscalFornecedorDevolucaoOperacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor.FrmNotaFiscalFornecedorDevolucaoOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:Toolbar ID="Toobar1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" OnDirectClick="btnConfirmar_Click" />
    <uc1:PButton ID="btnCancelar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout1" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtPessoa" runat="server" />
    <uc1:PTextBox ID="txtPessoaDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtModelo" runat="server" />
    <uc1:PTextBox ID="txtModeloDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PEntitySearchField ID="txtCfop" runat="server" />
    <uc1:PTextBox ID="txtCfopDescricao" runat="server" />
    <uc1:PHidden ID="hiddenNotaPrimaryKey" runat="server" />
    <uc1:PHidden ID="hiddenOperacao" runat="server" />
    <uc1:PPanel ID="PPanel4" runat="server" />
    <uc1:PTextBox ID="txtSerie" runat="server" />
    <uc1:PTextBox ID="txtNumero" runat="server" />
    <uc1:PTextBox ID="txtChaveFornecedor" runat="server" />
    <uc1:PPanel ID="PPanel9" runat="server" />
    <uc1:PButton ID="btnDevolverTodos" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:TabPanel ID="tabPanel" runat="server" />
    <uc1:PPanel ID="pnlProdutos" runat="server" />
    <uc1:PHidden ID="gridProdutosHiddenPreFilters" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="PPanel16" runat="server" />
    <ext:Toolbar ID="toolBarPesquisa" runat="server" />
    <uc1:PButton ID="btnAcoes" runat="server" />
    <ext:Menu ID="menuAcoes" runat="server" />
    <uc1:PMenuItem ID="menuDevolucao" runat="server" />
    <uc1:PMenuItem ID="menuDevolverTodos" runat="server" />
    <uc2:UcGridPanel ID="gridProdutos" runat="server" />
    <uc1:PPanel ID="pnlDevolucoes" runat="server" />
    <uc1:PHidden ID="gridDevolucoesHiddenPreFilters" runat="server" />
    <ext:BorderLayout ID="BorderLayout2" runat="server" />
    <uc1:PPanel ID="PPanel17" runat="server" />
    <ext:Toolbar ID="toolBarPesquisaDevolucoes" runat="server" />
    <uc1:PButton ID="btnAcoesDevolucao" runat="server" />
    <ext:Menu ID="menuAcoesDevolucao" runat="server" />
    <uc1:PMenuItem ID="menuEditarItem" runat="server" />
    <uc1:PMenuItem ID="menuExcluirItem" runat="server" />
    <uc1:PMenuItem ID="menuExcluirTodosItens" runat="server" />
    <uc2:UcGridPanel ID="gridDevolucoes" runat="server" />
    <uc1:PWindow ID="windowDevolucao" runat="server" />
    <uc1:PPanel ID="PPanel10" runat="server" />
    <ext:Toolbar ID="Toolbar2" runat="server" />
    <uc1:PButton ID="btnConfirmarDevolucaoItem" runat="server" OnDirectClick="btnConfirmarDevolucaoItem_Click" />
    <uc1:PButton ID="btnCancelarDevolucaoItem" runat="server" />
    <uc1:PPanel ID="PPanel11" runat="server" />
    <uc1:PTextBox ID="txtQuantidadeDevolucao" runat="server" />
    <uc1:PHidden ID="hiddenNotaFiscalFornecedorItem" runat="server" />
    <uc1:PHidden ID="hiddenNotaFiscalFornecedorDevolucaoItem" runat="server" />
</asp:Content>
