namespace PelnoDex.Web.Gui.Master.Pages.Sistema
{
    public partial class WMImpressoes
    {
        protected global::Ext.Net.Viewport Viewport1;

        public global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlGenerico;

        protected global::Ext.Net.BorderLayout layoutPrincipal1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlBotoes;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlSemImpressoes;
    }
}
