<%@ Page Language="C#" CodeBehind="FrmNotaFiscalFornecedorConferenciaCegaOperacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor.FrmNotaFiscalFornecedorConferenciaCegaOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PButton ID="btnCancelar" runat="server" />
    <uc1:PButton ID="btnCancelarProduto" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnConfirmarProduto" runat="server" />
    <uc1:PMenuItem ID="btnDetalharProduto" runat="server" />
    <uc1:PMenuItem ID="btnEditarProduto" runat="server" />
    <uc1:PMenuItem ID="btnExcluirProduto" runat="server" />
    <uc1:PMenuItem ID="btnIncluirProduto" runat="server" />
    <uc1:PButton ID="btnIniciarNota" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PButton ID="btnVoltarProduto" runat="server" />
    <uc2:UcGridPanel ID="gridProduto" runat="server" />
    <uc1:PHidden ID="gridProdutoHiddenPreFilters" runat="server" />
    <uc1:PHidden ID="hiddenNotaFornecedorConferenciaPrimaryKey" runat="server" />
    <uc1:PHidden ID="hiddenNotaFornecedorPrimaryKey" runat="server" />
    <uc1:PHidden ID="hiddenProdutoPrimaryKey" runat="server" />
    <uc1:PPanel ID="pnlObservacoes" runat="server" />
    <uc1:PPanel ID="pnlProdutos" runat="server" />
    <uc1:PEntitySearchField ID="txtCfop" runat="server" />
    <uc1:PTextBox ID="txtCfopDescricao" runat="server" />
    <uc1:PTextBox ID="txtChaveFornecedor" runat="server" />
    <uc1:PTextBox ID="txtCodConferencia" runat="server" />
    <uc1:PDateBox ID="txtDataOperacao" runat="server" />
    <uc1:PEntitySearchField ID="txtModelo" runat="server" />
    <uc1:PTextBox ID="txtModeloDescricao" runat="server" />
    <uc1:PTextBox ID="txtNumero" runat="server" />
    <uc1:PTextArea ID="txtObservacoes" runat="server" />
    <uc1:PEntitySearchField ID="txtPessoa" runat="server" />
    <uc1:PTextBox ID="txtPessoaDescricao" runat="server" />
    <uc1:PEntitySearchField ID="txtProdutoEmbalagem" runat="server" />
    <uc1:PTextBox ID="txtProdutoEmbalagemDescricao" runat="server" />
    <uc1:PTextBox ID="txtQuantidadeConferencia" runat="server" />
    <uc1:PTextBox ID="txtSerie" runat="server" />
    <uc1:PEntitySearchField ID="txtUsuarioOperacao" runat="server" />
    <uc1:PTextBox ID="txtUsuarioOperacaoDescricao" runat="server" />
    <uc1:PWindow ID="windowProduto" runat="server" />
</asp:Content>
