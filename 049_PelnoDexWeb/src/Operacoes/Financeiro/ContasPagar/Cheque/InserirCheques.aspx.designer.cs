namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Cheque
{
    public partial class FrmInserirCheques
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtBanco;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtBancoDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtContaBancaria;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtContaBancariaDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnContaBancaria;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAgencia;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtConta;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmitente;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmitentePessoa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFone;

        protected global::PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro.UcChequeParcelaPagar GridChequeParcelasPagar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorParcela;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataEmissao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataVencimento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroDocumento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroCheque;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtReferenciaParcela;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacoesParcela;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAlterar;
    }
}
