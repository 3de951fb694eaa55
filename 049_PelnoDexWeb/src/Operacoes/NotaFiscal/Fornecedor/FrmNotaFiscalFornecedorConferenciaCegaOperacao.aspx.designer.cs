namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorConferenciaCegaOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnDetalharProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnEditarProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnExcluirProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnIncluirProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnIniciarNota;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltarProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridProdutoHiddenPreFilters;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenNotaFornecedorConferenciaPrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenNotaFornecedorPrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProdutoPrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlObservacoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlProdutos;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCfop;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCfopDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtChaveFornecedor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodConferencia;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataOperacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtModelo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtModeloDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumero;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPessoa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagem;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtQuantidadeConferencia;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSerie;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUsuarioOperacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioOperacaoDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowProduto;
    }
}
