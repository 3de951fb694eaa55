namespace PelnoDex.Web.Cadastros.Tabelas
{
    public partial class FrmCad_MunicipioOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNome;

        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox txtSigla;

        protected global::Ext.Net.CompositeField cpfPais;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtcPais;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNomePais;
    }
}
