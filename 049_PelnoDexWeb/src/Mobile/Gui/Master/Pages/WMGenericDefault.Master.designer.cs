namespace PelnoDex.Web.Mobile.Gui.Master.Pages
{
    public partial class WMGenericDefault
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder headGenerico;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder contentPrincipal;
    }
}
