namespace PelnoDex.Web.Operacoes.NotaFiscal.Transporte
{
    public partial class FrmNotaFiscalTransporte
    {
        protected Ext.Net.BorderLayout layoutPrincipal1;

        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;

        protected PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;
    }
}
