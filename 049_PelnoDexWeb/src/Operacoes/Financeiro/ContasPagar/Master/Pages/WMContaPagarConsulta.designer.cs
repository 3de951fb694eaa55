namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages
{
    public partial class WMContaPagarConsulta
    {
        protected global::PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro.UcCentroCustoRateio ucCentroCustoRateio;

        protected global::Ext.Net.BorderLayout layoutPrincipal1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelConsulta;

        public global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta GridConsulta;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::Ext.Net.ColumnLayout ColumnLayout1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblVencidas;

        public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblRecebido;

        public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblJuros;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblTotalSelecionado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblJurosSelecionado;

        public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblVencer;

        public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblEmitidas;

        public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblMulta;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblTotalSelecionadoAberto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblTotalSelecionadoAbertoComJuros;

        public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblVenceHoje;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblTotalCJuros;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblTotal;
    }
}
