namespace PelnoDex.Web.Operacoes.FaturamentoPagar.Master.Pages
{
    public partial class WMOperacaoFaturamentoPagarDocumento
    {
        protected PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;
        protected Ext.Net.Viewport Viewport1;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        protected Ext.Net.Toolbar Toolbar1;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected Ext.Net.BorderLayout BorderLayout1;
        public PelnoDex.Web.UI.Entity.Controls.PPanel PnlDados;
        protected Ext.Net.CompositeField cpfFormaPagamento;
        public PelnoDex.Web.UI.Entity.Controls.PEntitySearchField TxtFormaPagamento;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtFormaPagamentoDescricao;
        protected Ext.Net.CompositeField CompositeField1;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCentroCusto;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCentroCustoDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtParcelas;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;
        protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataEmissao;
        protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataPrimeiroVencimento;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PanelCamposAdicionais;
        protected System.Web.UI.WebControls.ContentPlaceHolder contentInsertCamposAdicionais;
        protected PelnoDex.Web.UI.Entity.Controls.PFormButton btnSimular;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlParcelas;
        protected PelnoDex.Web.Gui.UserControls.Generic.UcGridUnpersistent GridParcelas;
        public PelnoDex.Web.UI.Entity.Controls.PPanel PnlInfoParcelas;
        protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataVencimentoParcela;
        protected System.Web.UI.WebControls.ContentPlaceHolder contentAlterarGrid;
    }
}
