namespace PelnoDex.Web.Operacoes.NotaFiscal.Telecomunicacao
{
    public partial class FrmNotaFiscalTelecomunicacao
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;
    }
}
