namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmCondicional
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta GridConsulta;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;
    }
}
