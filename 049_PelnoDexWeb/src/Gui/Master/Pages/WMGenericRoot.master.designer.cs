namespace PelnoDex.Web.Gui.Master.Pages
{
    public partial class WMGenericRoot
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder headGenerico;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder contentResourceManager;

        protected global::Ext.Net.Panel PanelPreferencesGenericoBase;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder contentGenerico;
    }
}
