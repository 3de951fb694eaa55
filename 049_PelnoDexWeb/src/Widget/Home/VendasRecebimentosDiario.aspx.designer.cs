namespace PelnoDex.Web.Widget.Home
{
    public partial class Widget_VendasRecebimentosDiario
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel WidGetGridPanel;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden widGetGridPanelHiddenField;
    }
}
