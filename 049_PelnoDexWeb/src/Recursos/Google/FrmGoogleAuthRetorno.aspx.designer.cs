namespace PelnoDex.Web.Recursos.Google
{
    public partial class FrmGoogleAuthRetorno
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlGenerico;
    }
}
