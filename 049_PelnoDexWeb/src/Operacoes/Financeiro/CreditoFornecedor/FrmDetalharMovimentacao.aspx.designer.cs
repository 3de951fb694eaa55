namespace PelnoDex.Web.Operacoes.Financeiro.CreditoFornecedor
{
    public partial class FrmDetalharMovimentacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::Ext.Net.Toolbar toolbarDetalhar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlDetalhar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtId;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPessoa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaDescricao;

        protected global::Ext.Net.CompositeField CompositeField2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCentroCusto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCentroCustoDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtData;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtHora;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCredito;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDebito;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroDocumento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;
    }
}
