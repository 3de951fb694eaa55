namespace PelnoDex.Web.Gui.UserControls.Cadastros.Produtos
{
    public partial class UcCadProdutoEmbalagemPreferencia
    {
        public global::PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistentPaginated EntityDependenciesGrid;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panel;

        protected global::Ext.Net.CompositeField CompositeField2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEmpresa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmpresaDescricao;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagem;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLocalizacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtInformacoesAdicionais;
    }
}
