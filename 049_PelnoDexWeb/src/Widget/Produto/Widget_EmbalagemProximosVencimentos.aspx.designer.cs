namespace PelnoDex.Web.Widget.Produto
{
    public partial class Widget_EmbalagemProximosVencimentos
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden widGetGridPanelHiddenField;

        protected global::Ext.Net.Viewport Viewport1;

        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel WidGetGridPanel;
    }
}
