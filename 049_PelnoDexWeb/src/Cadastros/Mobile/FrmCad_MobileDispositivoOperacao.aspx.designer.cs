namespace PelnoDex.Web.Cadastros.Mobile
{
    public partial class FrmCad_MobileDispositivoOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEmpresa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmpresaDescricao;

        protected global::Ext.Net.CompositeField CompositeField2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUsuario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtModelo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmei;
    }
}
