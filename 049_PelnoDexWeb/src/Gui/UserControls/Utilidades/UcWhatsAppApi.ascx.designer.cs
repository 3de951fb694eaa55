namespace PelnoDex.Web.Gui.UserControls.Utilidades
{
    public partial class UcWhatsAppApi
    {
        protected global::Ext.Net.BorderLayout LayoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelPrincipal;

        protected global::Ext.Net.Toolbar Toolbar1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::Ext.Net.DisplayField DisplayField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCreateInstance;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnGerarQrCode;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCnpj;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNome;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIde;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlBarCode;

        protected global::System.Web.UI.HtmlControls.HtmlImage imgBarCode;
    }
}
