namespace PelnoDex.Web.Operacoes.Calsalio
{
    public partial class FrmDownloadArquivos
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal1;

        protected global::Ext.Net.Panel Panel1;

        protected global::Ext.Net.MenuPanel panelCategorias;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelConsulta;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta GridConsulta;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;
    }
}
