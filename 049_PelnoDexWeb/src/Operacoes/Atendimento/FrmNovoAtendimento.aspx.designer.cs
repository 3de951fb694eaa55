namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmNovoAtendimento
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowVendedor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlLogin;

        protected global::Ext.Net.CompositeField cpfVendedor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtVendedor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtVendedorNome;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSenha;

        protected global::Ext.Net.Toolbar Toolbar1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarAcesso;
    }
}
