namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages
{
    public partial class WMContaPagarDetalhar
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::Ext.Net.Toolbar toolbarDetalhar;

        public global::PelnoDex.Web.UI.Entity.Controls.PPanel PanelTitulo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblSituacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPessoa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaDescricao;

        protected global::Ext.Net.CompositeField cpfCentroCusto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCentroCusto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCentroCustoDescricao;

        protected global::Ext.Net.CompositeField cpfFormaPagamento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtFormaPagamento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFormaPagamentoDescricao;

        protected global::Ext.Net.CompositeField cpfPortador;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPortador;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPortadorDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtParcelas;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataEmissao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataVencimento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataPagamento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorLiquidado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorRestante;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder contentDetalhar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroDocumento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtReferencia;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkAgendada;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenLiberacaoKey;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;
    }
}
