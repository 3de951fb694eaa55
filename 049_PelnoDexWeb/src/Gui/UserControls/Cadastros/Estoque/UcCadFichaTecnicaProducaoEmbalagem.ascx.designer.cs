namespace PelnoDex.Web.Gui.UserControls.Cadastros.Estoque
{
    public partial class UcCadFichaTecnicaProducaoEmbalagem
    {
        public global::PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistentPaginated EntityDependenciesGrid;

        protected global::Ext.Net.CompositeField compositeField2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagem;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtQuantidade;
    }
}
