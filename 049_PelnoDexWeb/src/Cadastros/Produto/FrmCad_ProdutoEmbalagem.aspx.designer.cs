namespace PelnoDex.Web.Cadastros.Produto
{
    public partial class FrmCad_ProdutoEmbalagem
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowInativarProdutos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel12;

        protected global::Ext.Net.Toolbar WindowToolbar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarInativarProdutos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarInativarProdutos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenCategoriaPrimaryKey;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProdutoEmbalagemPrimaryKey;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoKeys;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoOperacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDiasSemMovimentacao;
    }
}
