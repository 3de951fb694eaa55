namespace PelnoDex.Web.Operacoes.FaturamentoPagar
{
    public partial class FrmOperacaoFaturamentoPagarBoleto
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTaxaValor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorParcela;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroDocumento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNossoNumero;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtLinhaDigitavel;
    }
}
