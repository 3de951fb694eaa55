namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento
{
    public partial class FrmAtendimentoFaturamentoDinheiro
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblValorRestante;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblTroco;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnConfirmar;
    }
}
