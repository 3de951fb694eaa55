namespace PelnoDex.Web.Gui.UserControls.CalreLia
{
    public partial class UcConsultaProdutosCalreLia
    {
        protected global::Ext.Net.BorderLayout LayoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenUcConsultaProdutosPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta ucConsultaProdutos;
    }
}
