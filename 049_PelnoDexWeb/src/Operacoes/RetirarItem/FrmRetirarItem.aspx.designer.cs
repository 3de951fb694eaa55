namespace PelnoDex.Web.Operacoes.RetirarItem
{
    public partial class FrmRetirarItem
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenConsultaPessoaPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consultaPessoa;
    }
}
