namespace PelnoDex.Web.Cadastros.Estoque
{
    public partial class FrmCad_FichaTecnicaProducao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowDuplicar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenFichaTecnicaProducaoPrimaryKey;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarDuplicar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarDuplicar;

        protected global::Ext.Net.CompositeField cpfProduto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProduto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoDescricao;
    }
}
