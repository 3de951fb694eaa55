namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento
{
    public partial class FrmAtendimentoFaturamentoDuplicata
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorParcela;
    }
}
