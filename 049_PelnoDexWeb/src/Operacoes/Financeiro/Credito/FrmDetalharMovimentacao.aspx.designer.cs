namespace PelnoDex.Web.Operacoes.Financeiro.Credito
{
    public partial class FrmDetalharMovimentacao
    {
        protected global::Ext.Net.Toolbar toolbarDetalhar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlDetalhar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtId;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPessoa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaDescricao;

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
