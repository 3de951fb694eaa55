namespace PelnoDex.Web.Operacoes.Estoque
{
    public partial class FrmAjustarEstoque
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelConsulta;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblTitulo;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta GridConsulta;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;
    }
}
