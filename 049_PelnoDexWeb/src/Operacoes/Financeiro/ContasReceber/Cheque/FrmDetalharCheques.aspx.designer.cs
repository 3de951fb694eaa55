namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Cheque
{
    public partial class FrmDetalharCheques
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroCheque;

        protected global::Ext.Net.CompositeField cpfBanco;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtBanco;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtBancoDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAgencia;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroConta;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmitente;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmitentePessoa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFone;
    }
}
