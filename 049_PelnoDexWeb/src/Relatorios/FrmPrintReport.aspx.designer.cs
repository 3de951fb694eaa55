namespace PelnoDex.Web.Relatorios
{
    public partial class FrmPrintReport
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::Ext.Net.ResourceManager resourceManagerGenerico;

        protected global::FastReport.Web.WebReport reportViewer;
    }
}
