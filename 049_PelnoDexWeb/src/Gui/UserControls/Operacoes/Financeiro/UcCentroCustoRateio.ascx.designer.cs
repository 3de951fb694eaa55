namespace PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro {

    public partial class UcCentroCustoRateio {

        protected global::Ext.Net.BorderLayout LayoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowRateio;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::Ext.Net.ColumnLayout ColumnLayout2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenRegistroFinanceiro;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenValorTotal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenIsRateavel;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenMensagemIsNotRateavel;

        protected global::Ext.Net.CompositeField CompositeField;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCentroCusto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCentroCustoDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAdicionar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PnlRateios;

        protected global::PelnoDex.Web.Gui.UserControls.Generic.UcGridUnpersistent GridRateio;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel7;

        protected global::Ext.Net.ColumnLayout ColumnLayout4;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel8;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblTotalNecessario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblValorRestante;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel LblTotalRateado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblValorTotalRateado;
    }
}
