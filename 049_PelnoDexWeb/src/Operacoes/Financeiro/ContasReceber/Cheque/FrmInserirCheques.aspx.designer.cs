namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Cheque
{
    public partial class FrmInserirCheques
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

        protected global::Ext.Net.CompositeField cpfBanco;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtBanco;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtBancoDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAgencia;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtConta;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmitente;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmitentePessoa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFone;

        protected global::Ext.Net.BorderLayout BorderLayout1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel Panel3;

        protected global::PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro.UcChequeParcelaReceber GridChequeParcelasReceber;

        protected global::Ext.Net.Panel pnlCheques;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlLeft;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataVencimento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorParcela;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroCheque;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtReferenciaParcela;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlRight;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacoesParcela;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAlterar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAlterarTodos;
    }
}
