namespace PelnoDex.Web.Cadastros.Produto
{
    public partial class FrmCad_ProdutoEmbalagemEquivalenciaOperacao
    {
        protected global::Ext.Net.Viewport Viewport1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel12;
        protected global::Ext.Net.Toolbar WindowToolbar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarProduto;
        protected global::Ext.Net.CompositeField cpfEmbalagem;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagem;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        protected global::Ext.Net.Toolbar toolbarPrincipal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::Ext.Net.ColumnLayout ColumnLayout;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlColuna1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenEquivalenciaPrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataAlteracao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlColuna2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
        protected global::Ext.Net.CompositeField cpfEmbalagemBase;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagemBase;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemBaseDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlBotao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnIniciarEquivalencia;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlProdutos;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridProdutoEmbalagemHiddenPreFilters;
        protected global::Ext.Net.BorderLayout BorderLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel16;
        protected global::Ext.Net.Toolbar toolBarPesquisa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAcoes;
        protected global::Ext.Net.Menu menuAcoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnIncluirProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnExcluirProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridProdutoEmbalagem;
    }
}
