namespace PelnoDex.Web.Operacoes.FaturamentoPagar
{
    public partial class FrmOperacaoFaturamentoPagarCartao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAutorizacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroDoc;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorParcela;
    }
}
