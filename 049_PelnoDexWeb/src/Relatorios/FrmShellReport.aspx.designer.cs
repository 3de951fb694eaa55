namespace PelnoDex.Web.Relatorios
{
    public partial class FrmShellReport
    {
        protected global::Ext.Net.Viewport Viewport1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlGenerico;

        protected global::Ext.Net.Toolbar Toobar1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnEnviarEmail;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnImprimir;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenReportUid;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlContent;
    }
}
