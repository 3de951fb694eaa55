namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar {
    public partial class FrmCancelarPagamento {
        protected global::PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro.UcCentroCustoRateio ucCentroCustoRateio;

        protected global::Ext.Net.Viewport viewPort1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelRealizarRetorno;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::Ext.Net.Panel pnlAtention;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblAtention;

        protected global::Ext.Net.Panel panel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridRetornoArquivo;
    }
}
