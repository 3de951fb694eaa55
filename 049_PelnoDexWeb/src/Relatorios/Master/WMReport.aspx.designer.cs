namespace PelnoDex.Web.Relatorios.Master
{
    public partial class WMReport
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder headGenerico;

        protected global::Ext.Net.Viewport das;

        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowHelp;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlObservacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenReportUid;

        protected global::Ext.Net.Toolbar toolbarReport;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::Ext.Net.TabPanel TabPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPreview;
    }
}
