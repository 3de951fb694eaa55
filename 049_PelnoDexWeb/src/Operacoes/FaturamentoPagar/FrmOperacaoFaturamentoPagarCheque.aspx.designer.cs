namespace PelnoDex.Web.Operacoes.FaturamentoPagar
{
    public partial class FrmOperacaoFaturamentoPagarCheque
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::Ext.Net.CompositeField cpfBanco;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtBanco;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtBancoDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAgencia;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtConta;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmitente;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmitenteCnpjCpf;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFone;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorParcela;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroCheque;
    }
}
