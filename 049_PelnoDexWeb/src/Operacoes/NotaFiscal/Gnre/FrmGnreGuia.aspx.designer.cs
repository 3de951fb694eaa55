namespace PelnoDex.Web.Operacoes.NotaFiscal.Gnre
{
    public partial class FrmGnreGuia
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;
    }
}
