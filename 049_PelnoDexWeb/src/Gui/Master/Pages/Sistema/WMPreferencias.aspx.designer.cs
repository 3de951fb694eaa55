namespace PelnoDex.Web.Gui.Master.Pages.Sistema
{
    public partial class WMPreferencias
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder headGenerico;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlGenerico;

        protected global::Ext.Net.Toolbar toolbarCadastroOperacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder contentPrincipal;
    }
}
