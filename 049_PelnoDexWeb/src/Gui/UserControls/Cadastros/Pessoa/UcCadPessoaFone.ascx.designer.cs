namespace PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa
{
    public partial class UcCadPessoaFone
    {
        public global::PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistent entityDependenciesGrid;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFone;

        protected global::Ext.Net.CompositeField cpfTipoFone;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtTipoFone;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTipoFoneDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkPadrao;
    }
}
