namespace PelnoDex.Web.Widget.Produto
{
    public partial class Widget_ProdutoHistoricoVendasMensal
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;

        protected global::Ext.Net.Viewport Viewport1;

        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel GridPanel;
    }
}
