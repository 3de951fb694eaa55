namespace PelnoDex.Web.Mobile.Gui.Master.Pages
{
    public partial class WMGenericBase
    {
        protected global::Ext.Net.ResourcePlaceHolder ResourcePlaceHolder1;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder headGenerico;

        protected global::System.Web.UI.ScriptManager scriptManagerGenerico;

        protected global::Ext.Net.ResourceManager resourceManagerGenericoBase;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder contentGenerico;
    }
}
