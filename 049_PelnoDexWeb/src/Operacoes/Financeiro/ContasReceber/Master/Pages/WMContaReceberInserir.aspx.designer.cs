namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages
{
    public partial class WMContaReceberInserir
    {
        protected global::Ext.Net.Viewport Viewport1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::Ext.Net.Toolbar Toolbar1;

        public global::PelnoDex.Web.UI.Entity.Controls.PButton BtnLancar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow Window;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder contentInserirGrid;

        public global::PelnoDex.Web.UI.Entity.Controls.PPanel PanelTitulo;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCliente;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClienteDescricao;

        protected global::Ext.Net.CompositeField cpfCentroCusto;

        public global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCentroCusto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCentroCustoDescricao;

        protected global::Ext.Net.CompositeField cpfFormaPagamento;

        public global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField TxtFormaPagamento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFormaPagamentoDescricao;

        protected global::Ext.Net.CompositeField cpfPortador;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPortador;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPortadorDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtParcelas;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataEmissao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataPrimeiroVencimento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PanelContentPlaces;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder contentInserirCampos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PanelCamposAdicionais;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder contentInsertCamposAdicionais;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtReferencia;

        public global::PelnoDex.Web.UI.Entity.Controls.PTextArea TxtObservacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenLiberacaoKey;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;
    }
}
