namespace PelnoDex.Web.Operacoes.Financeiro.ContaBancaria
{
    public partial class FrmMovimentacao
    {
        protected global::PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro.UcCentroCustoRateio ucCentroCustoRateio;
        protected global::Ext.Net.BorderLayout layoutPrincipal1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowConciliar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelConciliar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataExtratoConciliado;
        protected global::Ext.Net.Toolbar Toolbar1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarConciliar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarConciliar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlInformacoes;
        protected global::Ext.Net.ColumnLayout ColumnLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel Panel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblCredito;
        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblDebito;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel Panel2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblSaldoAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel4;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblSaldoPeriodo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel5;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblSaldo;
    }
}
