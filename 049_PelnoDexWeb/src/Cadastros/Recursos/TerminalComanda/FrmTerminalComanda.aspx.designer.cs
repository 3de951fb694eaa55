namespace PelnoDex.Web.Cadastros.Recursos.TerminalComanda
{
    public partial class FrmTerminalComanda
    {
        protected global::Ext.Net.Viewport Viewport1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

        protected global::Ext.Net.Toolbar Toolbar1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEmpresa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmpresaDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkAtivarTerminalComanda;
    }
}
