namespace PelnoDex.Web.Operacoes.FaturamentoReceber.Master.Pages
{
    public partial class WMOperacaoFaturamentoReceberDocumento
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;

        protected global::Ext.Net.Viewport Viewport1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::Ext.Net.Toolbar Toolbar1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::Ext.Net.BorderLayout BorderLayout1;

        public global::PelnoDex.Web.UI.Entity.Controls.PPanel PnlDados;

        protected global::Ext.Net.CompositeField cpfFormaPagamento;

        public global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField TxtFormaPagamento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFormaPagamentoDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtParcelas;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataPrimeiroVencimento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PanelCamposAdicionais;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder contentInsertCamposAdicionais;

        protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnSimular;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlParcelas;

        protected global::PelnoDex.Web.Gui.UserControls.Generic.UcGridUnpersistent GridParcelas;

        public global::PelnoDex.Web.UI.Entity.Controls.PPanel PnlInfoParcelas;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataVencimentoParcela;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder contentAlterarGrid;

        public new global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return ((global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase)(base.Master));
            }
        }
    }
}
