namespace PelnoDex.Web.Operacoes.FaturamentoPagar
{
    public partial class FrmOperacaoFaturamentoPagarDuplicata
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorParcela;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroDocumento;
    }
}
